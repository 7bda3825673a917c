/*
 * Declares an Editor subclass that adds no members, so it behaves exactly like Editor.
 */
using Xamarin.Forms;

namespace MelbeNor.Controls
{
    public class CustomEditor : Editor
    {
    }
}
