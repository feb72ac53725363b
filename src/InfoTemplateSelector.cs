/*
 * Maps a ClientInfoTypesEnum value to one of the two templates assigned through the properties.
 */
using static Miviro.SiriusConfig.Enums;
using System.Windows;
using System.Windows.Controls;

namespace Miviro.SiriusConfig
{
    public class InfoTemplateSelector : DataTemplateSelector
    {
        public DataTemplate EmptyTemplate { get; set; }
        public DataTemplate FilteringDataGridTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if(item is ClientInfoTypesEnum itemType)
            {
                switch (itemType)
                {
                    case ClientInfoTypesEnum.Empty:
                        return EmptyTemplate;
                    case ClientInfoTypesEnum.FilteringDataGrid:
                        return FilteringDataGridTemplate;
                }
            } 

            // Items that are not a ClientInfoTypesEnum, and enum values without a case, fall
            // through to the base selector.
            return base.SelectTemplate(item, container);
        }
    }
}
