/*
 * Reports the device's shader level once in Awake through five inspector events, each receiving
 * whether the level reaches its threshold. SystemInfo.graphicsShaderLevel is given in tens, so a
 * level of 45 sends true to the 2.x, 3.0, 4.0 and 4.1 events and false to the 5.0 event.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Utility
{
    [System.Serializable]
    public class ShaderModelEvent : UnityEvent<bool>
    {

    }

    public class ShaderModelChecker : MonoBehaviour
    {
        [SerializeField]
        private ShaderModelEvent shaderModel50;
        [SerializeField]
        private ShaderModelEvent shaderModel41;
        [SerializeField]
        private ShaderModelEvent shaderModel40;

        [SerializeField]
        private ShaderModelEvent shaderModel30;

        [SerializeField]
        private ShaderModelEvent shaderModel2X;

        private void Awake()
        {
            int shaderModel = SystemInfo.graphicsShaderLevel;

            shaderModel2X.Invoke(shaderModel >= 20);
            shaderModel30.Invoke(shaderModel >= 30);
            shaderModel40.Invoke(shaderModel >= 40);
            shaderModel41.Invoke(shaderModel >= 41);
            shaderModel50.Invoke(shaderModel >= 50);
        }
    }
}
