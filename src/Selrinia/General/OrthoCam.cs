/*
 * Sets the camera's orthographic size from the screen's width-to-height ratio at start, falling
 * back to 3.47 when no listed ratio matches.
 */
using UnityEngine;

namespace Selrinia.General
{
    public class OrthoCam : MonoBehaviour
    {
		public float Aspect4X5Size = 3.47F;
		public float Aspect3X4Size = 3.47F;
		public float Aspect2X3Size = 3.47F;
		public float Aspect10X16Size = 3.7F;
		public float Aspect9X16Size = 4.07F;
		public float Aspect9X15Size = 3.9F;
		public float Aspect9X17Size = 4.4F;
        void Start()
        {
            var camera = GetComponent<Camera>();
            float aspect = (float) Screen.width / (float) Screen.height;
			camera.orthographicSize = 3.47f;
            // The checks run in order and each match overwrites the size, so if two ratios both
            // match, the later one wins. For example, 1080 by 1920 gives 0.5625 and uses
            // Aspect9X16Size, which the 0.5859 check also uses.
            if (Utils.NearlyEqual(aspect, 0.8F, 0.01F)) { camera.orthographicSize = Aspect4X5Size;}
            if (Utils.NearlyEqual(aspect, 0.75F, 0.01F)) { camera.orthographicSize = Aspect3X4Size;}
            if (Utils.NearlyEqual(aspect, 0.67F, 0.01F)) { camera.orthographicSize = Aspect2X3Size;}
            if (Utils.NearlyEqual(aspect, 0.625F, 0.01F)) { camera.orthographicSize = Aspect10X16Size;}
			if (Utils.NearlyEqual(aspect, 0.5859F, 0.01F)) { camera.orthographicSize = Aspect9X16Size;}
			if (Utils.NearlyEqual(aspect, 0.5625F, 0.01F)) { camera.orthographicSize = Aspect9X16Size;}
			if (Utils.NearlyEqual(aspect, 0.6F, 0.01F)) { camera.orthographicSize = Aspect9X15Size;}
			if (Utils.NearlyEqual(aspect, 0.5294F, 0.01F)) { camera.orthographicSize = Aspect9X17Size;}		
        }

    }
}
