/*
 * Validates a view model against its data annotations. Each property's first error is shown in a
 * matching label on the page, and labels without an error are hidden.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Xamarin.Forms;

namespace MelbeNor.Helpers
{
    public static class ValidationHelper
    {
        public static bool IsFormValid(object viewModel, Page page)
        {
            var errors = new List<ValidationResult>();
            // Passing true checks every validation attribute, not only Required.
            bool isValid = Validator.TryValidateObject(viewModel, new ValidationContext(viewModel), errors, true);

            foreach (var property in viewModel.GetType().GetProperties())
            {
                // Labels are found by the name "<TypeName>_<Property>Error", and properties
                // without such a label are skipped. Example: a view model type LoginViewModel with
                // property Email looks for "LoginViewModel_EmailError".
                var label = page.FindByName<Label>(viewModel.GetType().Name + "_" + property.Name + "Error");
                if (label == null)
                    continue;

                var error = errors.FirstOrDefault(x => x.MemberNames.Contains(property.Name));
                label.Text = error?.ErrorMessage;
                label.IsVisible = error != null;
            }

            return isValid;
        }
    }
}
