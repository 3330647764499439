/*
 * Declares an empty public Device type with no members or behavior.
 */
namespace MediaManager
{
    public class Device
    {
    }
}
