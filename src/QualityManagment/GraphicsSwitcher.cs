/*
 * Instance methods that forward an integer to QualityManager's static GraphicsLevel and
 * GraphicsQuality setters, which persist and apply it.
 */
using UnityEngine;

namespace QualityManagment
{
    public class GraphicsSwitcher : MonoBehaviour
    {

        public void SwitchGraphicsLevel(int variant)
        {
            QualityManager.GraphicsLevel = variant;
        }

        public void SwitchQuality(int quality)
        {
            QualityManager.GraphicsQuality = quality;
        }
    }
}
