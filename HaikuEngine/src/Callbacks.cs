/*
 * Delegate types for parameterless callbacks that return either a float or a Vector3 when asked.
 */
using Microsoft.Xna.Framework;

namespace Haiku.Engine
{
    public delegate float GetSoundVariableValueCallback();
    public delegate Vector3 GetSoundPositionCallback();
    public delegate Vector3 GetSoundVelocityCallback();
    public delegate Vector3 GetFocusPositionCallback();
}
