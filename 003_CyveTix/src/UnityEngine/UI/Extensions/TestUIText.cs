/*
 * Empty MonoBehaviour whose Start and Update do nothing, so attaching it adds no behaviour.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions{
	public class TestUIText : MonoBehaviour {

		void Start () {
			
		}
		
		void Update () {
			
		}
	}
}
