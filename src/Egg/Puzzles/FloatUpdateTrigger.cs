/*
 * Turns a stream of float values into a bool event. In Equal, Greater and Less modes each
 * UpdateValue call compares the new value with the configured value and fires Result at once; in
 * NotUpdated mode UpdateValue only stores the value, and LateUpdate fires Result every frame with
 * whether the stored value is unchanged since the previous frame.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Egg.Puzzles
{
public class FloatUpdateTrigger : MonoBehaviour
{
    public BoolUnityEvent Result;

    public enum Mode
    {
        NotUpdated,
        Equal,
        Greater,
        Less
    }

    public Mode mode;

    public float value;

    private float lastValue = 0;
    private float curentValue = 0;
    public void UpdateValue(float newValue)
    {
        curentValue = newValue;
        switch (mode)
        {
            case Mode.Equal:
                // Exact float equality, so a value that only comes close to value (say 4.9999
                // against 5) reports false.
                Result.Invoke(newValue == value);
                break;
            case Mode.Greater:
                // Example: value 5, UpdateValue(7) fires true; UpdateValue(5) fires false, since
                // the test is strict.
                Result.Invoke(newValue > value);
                break;
            case Mode.Less:
                Result.Invoke(newValue < value);
                break;
        }
    }

    void LateUpdate()
    {
        switch (mode)
        {
            case Mode.NotUpdated:
                // Both fields start at 0, so this reports true every frame until a non-zero value
                // arrives.
                Result.Invoke(curentValue == lastValue);
                break;
        }
        // Remembered after the check so the next frame compares against this frame's value.
        lastValue = curentValue;
    }
}
}
