// Stand-in for Unity's image effects (UnityStandardAssets.ImageEffects, UnityStandardAssets.CinematicEffects).
// Not their code: components that keep the settings the scripts give them; nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects {

    public class VignetteAndChromaticAberration : MonoBehaviour {
        public float intensity;
        public float chromaticAberration;
    }
}

namespace UnityStandardAssets.CinematicEffects {

    public class TonemappingColorGrading : MonoBehaviour {
        public ColorGradingSettings colorGrading { get; set; } = new ColorGradingSettings { basics = new BasicsSettings { value = 1, saturation = 1 } };

        public struct ColorGradingSettings {
            public BasicsSettings basics;
        }

        public struct BasicsSettings {
            public float value;
            public float saturation;
        }
    }
}
