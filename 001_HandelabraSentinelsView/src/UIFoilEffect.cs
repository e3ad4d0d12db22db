/*
 * Turns device tilt into a global shader vector named _CursorPosition. Each frame, the raw tilt is
 * smoothed by an exponential low-pass filter. A slowly following baseline is then subtracted, so a
 * steady tilt fades toward zero and only recent motion shifts the effect.
 */
using UnityEngine;
using System;

namespace Handelabra.Sentinels.View
{
    public class UIFoilEffect : MonoBehaviour
    {
        public Vector4 lowPassValue;
        public Vector4 sinkValue;
        public float Tau = 0.1f;
        public float Inertia = 0.01f;

        void Start()
        {


            lowPassValue = GetRawInput();
            sinkValue = GetRawInput();
        }

        Vector4 lowpass(Vector4 input, float deltaT)
        {
            // The blend factor is exp(-deltaT/Tau). With deltaT 0.1 and Tau 0.1 it is about 0.37,
            // so the filtered value moves about 63% of the way toward the input.
            float timeConstant =Mathf.Exp(-deltaT / Tau);

            lowPassValue = timeConstant * lowPassValue + (1 - timeConstant) * input;
            return lowPassValue;
        }

        Vector4 GetRawInput()
        {
            Vector4 result = Vector4.zero;
            result.x = Input.acceleration.x;
            // Y is offset by 0.5, and any result longer than 1 is scaled to unit length.
            result.y = Input.acceleration.y + 0.5f;
            if (result.sqrMagnitude > 1)
            {
                result.Normalize();
            }
            return result;
        }
        // Update is called once per frame
        void Update()
        {           
            Vector4 rawInput = GetRawInput();
            // The baseline moves 1% of the way toward the input each frame when Inertia is 0.01,
            // so it follows much more slowly than the low-pass value.
            sinkValue = Vector4.Lerp(sinkValue,rawInput,Inertia);
            
            Vector4 lppedValue = lowpass(rawInput, Time.deltaTime);
            lppedValue = lppedValue - sinkValue;
            Shader.SetGlobalVector("_CursorPosition",lppedValue);
        }
    }
}
