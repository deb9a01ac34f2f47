/*
 * Seven emotion values numbered 0 to 6; First is the same value as Normal, and Count gives how
 * many there are.
 */
namespace Haiku.Engine
{
    public enum Emotion
    {
        First = 0,
        Normal = 0,
        Happy = 1,
        Excited = 2,
        Angry = 3,
        Sad = 4,
        Frightened = 5,
        Dazed = 6,
        Count = 7
    }
}
