/*
 * Declares a Frame subclass that adds no members, so it behaves exactly like Frame.
 */
using Xamarin.Forms;

namespace MelbeNor.Controls
{
    public class CustomFrame : Frame
    {
    }
}
