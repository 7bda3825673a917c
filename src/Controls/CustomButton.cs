/*
 * Declares a Button subclass that adds no members, so it behaves exactly like Button.
 */
using Xamarin.Forms;

namespace MelbeNor.Controls
{
    public class CustomButton : Button
    {
    }
}
