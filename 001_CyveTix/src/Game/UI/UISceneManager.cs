/*
 * Initializes a list of UI elements after the first frame ends, and reports readiness once all of
 * them have called back. Initialized is true only when that pass has run and the callback count
 * equals the list size, so each element must call back exactly once. An empty list is ready right
 * after the pass.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace CyveTix.Game.UI
{

    public class UISceneManager : MonoBehaviour
    {
        [SerializeField]
        public List<UIElement> uiElements = new List<UIElement>();

        private bool initialized;
        private int initializeCount;

        /// <summary>
        /// Set by whichever instance woke last.
        /// </summary>
        public static UISceneManager Instance { get; private set; }
        public bool Initialized { get { return (initialized && initializeCount == uiElements.Count); } }

        private void Awake()
        {
            Instance = this;
        }

        // Use this for initialization
        private void Start()
        {
            StartCoroutine(Initialize());
        }

        private IEnumerator Initialize()
        {
            yield return new WaitForEndOfFrame();
            InitializeElements();
            initialized = true;
        }

        private void InitializeElements()
        {
            foreach (UIElement uiElement in uiElements)
            {
                uiElement.Execute(() =>
                {
                    initializeCount++;
                });
            }
        }
    }
}
