// Stand-in for the Universal Render Pipeline's 2D lights (not its code): a light keeps the values
// it is given; nothing is lit.
namespace UnityEngine.Experimental.Rendering.Universal
{
    public class Light2D : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
        public float pointLightOuterRadius = 1f, pointLightInnerRadius, pointLightOuterAngle = 360f, pointLightInnerAngle = 360f;
    }
}
