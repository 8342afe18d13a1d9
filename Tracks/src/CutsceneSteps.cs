/*
 * Holds the serialized steps CutsceneController plays in order. Each step gives the focused sides,
 * the text and the four animations to play.
 */
using System;
using UnityEngine;

#region

#endregion

public class CutsceneSteps : MonoBehaviour {
    [SerializeField] private Step[] _steps;

    public Step[] Steps {
        get { return _steps; }
    }

    #region Nested Types

    [Serializable]
    public class Step {
        /// <summary>
        /// If both flags are true or both are false, FocusChanged hides the pointer.
        /// </summary>
        public bool LeftFocused;
        public bool RightFocused;

        public string Text           = string.Empty;
        public string LeftAnimation  = string.Empty;
        public string LeftBackAnimation  = string.Empty;
        public string RightAnimation = string.Empty;
        public string RightBackAnimation = string.Empty;
    }

    #endregion
}
