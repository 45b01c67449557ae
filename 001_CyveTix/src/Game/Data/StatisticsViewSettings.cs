/*
 * Serializable data for a statistics view: a ScriptableObject, created from the asset menu,
 * holding a list of named entries, each with a statistic id and a StatValue setting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CyveTix.Game.Data
{
	[System.Serializable]
	public class StatisticsViewData
	{
		[SerializeField]
		public string Name;

		[SerializeField]
		public string ValueId;

		[SerializeField]
		public StatValue StatValue;
	}
	
	[System.Serializable]
	[CreateAssetMenu(fileName = "StatView_", menuName = "Game System/Create Stat View")]	
	public class StatisticsViewSettings : ScriptableObject
	{
		[SerializeField]
		public List<StatisticsViewData> stats = new List<StatisticsViewData>();
	}
}
