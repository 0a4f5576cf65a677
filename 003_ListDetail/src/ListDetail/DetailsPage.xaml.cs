/*
 * Edits one customer. A selectedItem query edits a copy of that entry in the shared collection,
 * and a newItem query edits a fresh record. The original stays untouched until Save writes the
 * copy back with Assign or adds the new record, then marks the collection dirty and goes back.
 * Delete removes the original after confirmation. State is cleared on every arrival and departure.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using Microsoft.Phone.Controls;
using Resco.Controls;
using Microsoft.Phone.Shell;

namespace ListDetail
{
    public partial class DetailsPage : PhoneApplicationPage
    {
        // Constructor
        public DetailsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when creating a new customer; Save and delete use this to tell the two cases apart.
        /// </summary>
        Customer m_originalCustomer;
        Customer m_customer;

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // Drops any customer left from an earlier visit before the query string is read.
            Clear();

            string selectedItem = "";
            if (NavigationContext.QueryString.TryGetValue("selectedItem", out selectedItem))
            {
                // The index comes from the list page's selected row; a value outside Items throws
                // here.
                int index = int.Parse(selectedItem);
                m_originalCustomer = Customers.Instance.Items[index];
                m_customer = new Customer(m_originalCustomer);
            }
            else if (NavigationContext.QueryString.TryGetValue("newItem", out selectedItem))
            {
                m_customer = new Customer();
                m_customer.Name = "New Customer";
                m_customer.LastContact = DateTime.Now;
                // Only new records get defaults. A query with neither key leaves DataContext null.
                m_customer.AccountId = Guid.NewGuid();
            }

            DataContext = m_customer;
            // Freshly bound data starts unmodified, so the back-key warning fires only after real
            // edits.
            dv1.IsDirty = false;
            dv1.ValueChanging += Validate;
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
            // Asks only when no popup is open and edits exist; any answer other than OK keeps the
            // page open.
            if (!PopupHost.IsAnyPopupOpen && dv1.IsDirty)
                if (MessageBox.Show("The customer was modified. Ignore Changes?", "Save Warning", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                    e.Cancel = true;
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            Clear();
        }

        private void Clear()
        {
            DataContext = null;
            m_customer = null;
            m_originalCustomer = null;
        }

        private void Validate(object sender, DetailItemValueChangingEventArgs e)
        {
        }

        private void OnValidationError(object sender, System.Windows.Controls.ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
            {
                MessageBox.Show(e.Error.ErrorContent.ToString(), "Validation Failed", MessageBoxButton.OK);
                e.Handled = true;
            }
        }

        private void Save()
        {
            if (m_originalCustomer == null)
            {
                Customers.Instance.Items.Add(m_customer);
            }
            else
                m_originalCustomer.Assign(m_customer);

            Customers.Instance.IsDirty = true;
            NavigationService.GoBack();
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            dv1.Focus();
            // The nested BeginInvoke runs Save two dispatcher passes after focus moves, so work
            // queued by the focus change is processed before the values are read.
            Dispatcher.BeginInvoke(() => { Dispatcher.BeginInvoke(() => Save()); });
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (m_originalCustomer != null)
            {
                MessageDialog.AskYesNo(
                    (bool yes) =>
                    {
                        if (yes)
                        {
                            Customers.Instance.Items.Remove(m_originalCustomer);
                            Customers.Instance.IsDirty = true;
                            NavigationService.GoBack();
                        }
                    },
                    "Delete",
                    "Delete customer '" + m_originalCustomer.Name + "'?");
            }
        }
    }
}
