/*
 * Picks a row template for the customer list from three templates fetched by key from a resource
 * dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using Resco.Controls;

namespace ListDetail
{
    public class DataTemplateSelector : IDataTemplateSelector
    {
        public DataTemplateSelector(ResourceDictionary resources)
        {
            this.selectedTemplate = (DataTemplate)resources["selectedTemplate"];
            this.normalTemplate = (DataTemplate)resources["normalTemplate"];
            this.normalLongTemplate = (DataTemplate)resources["normalLongTemplate"];
        }

        private DataTemplate selectedTemplate;
        private DataTemplate normalTemplate;
        private DataTemplate normalLongTemplate;

        public DataTemplate SelectTemplate(object itemObject, DependencyObject container, bool isItemSelected)
        {
            // Items must be Customer objects; any other item type fails this cast.
            Customer customer = (Customer)itemObject;

            // Selection takes priority over name length. An unselected 21-character name gets
            // normalLongTemplate, and a 20-character one gets normalTemplate.
            if (isItemSelected)
            {
                return selectedTemplate;
            }
            else
                if (customer.Name.Length > 20)
                    return normalLongTemplate;
                else
                    return normalTemplate;
        }
    }
}
