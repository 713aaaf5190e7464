using MiridorApp.Models;
using MiridorApp.ViewModels;

namespace MiridorApp.Views
{
    public partial class RecipesPage : ContentPage
    {
        public RecipesPage(RecipeViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
        }

        private static DataTemplate CreateRecipeItemTemplate()
        {
            // The factory runs once per row, so each row gets its own controls.
            return new DataTemplate(() =>
            {
                var nameLabel = new Label();
                nameLabel.SetBinding(Label.TextProperty, nameof(RecipeItem.IngredientName));

                var quantityEntry = new Entry();
                // TwoWay writes edits back to the item; text that can't convert to Quantity's type
                // is not written back.
                quantityEntry.SetBinding(Entry.TextProperty, nameof(RecipeItem.Quantity), BindingMode.TwoWay);

                var unitEntry = new Entry();
                unitEntry.SetBinding(Entry.TextProperty, nameof(RecipeItem.Unit), BindingMode.TwoWay);

                var costLabel = new Label();
                costLabel.SetBinding(Label.TextProperty, nameof(RecipeItem.LineCostDisplay));

                var itemButton = new Button { Text = "✕" };
                // The "." path passes the row's own RecipeItem to the command, not one of its
                // properties.
                itemButton.SetBinding(Button.CommandParameterProperty, ".");

                return new HorizontalStackLayout
                {
                    Children = { nameLabel, quantityEntry, unitEntry, costLabel, itemButton }
                };
            });
        }
    }
}
