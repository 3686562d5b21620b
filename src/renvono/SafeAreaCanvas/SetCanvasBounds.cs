/*
 * Keeps a panel's anchors matched to the screen safe area, in the editor and in play mode.
 */
using UnityEngine;

namespace renvono.SafeAreaCanvas {
    [ExecuteInEditMode]
    public class SetCanvasBounds : MonoBehaviour
    {
        public RectTransform panel;

        /// <summary>
        /// This starts as an empty rect, so the first Update with a non-empty safe area applies it.
        /// </summary>
        private Rect lastSafeArea = new Rect(0, 0, 0, 0);

        void ApplySafeArea(Rect area){
            panel.anchoredPosition = Vector2.zero;
            panel.sizeDelta = Vector2.zero;

            // Converts the pixel rect to normalized anchors. For example, a safe area at y 100
            // sized 1080x2000 on a 1080x2200 screen gives anchors (0, 0.045) to (1, 0.955).
            var anchorMin = area.position;
            var anchorMax = area.position + area.size;

            anchorMin.x /= Screen.width;
            anchorMin.y /= Screen.height;
            anchorMax.x /= Screen.width;
            anchorMax.y /= Screen.height;

            panel.anchorMin = anchorMin;
            panel.anchorMax = anchorMax;

            lastSafeArea = area;
        }

        // Update is called once per frame
        void Update()
        {
            if (panel == null) return;

            var area = Screen.safeArea;

            if (area != lastSafeArea) {
                ApplySafeArea(area);
            }
        }
    }
}
