using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
#nullable enable
namespace MelbeNor.Views {
  [XamlCompilation (XamlCompilationOptions.Compile)]
  [XamlFilePath ("Views\\HomePage.xaml")]
  public partial class HomePage : ContentPage {
  }
}
