/*
 * Customer record used by the list and detail pages. Only IsSelected, EMailAddress1, Name and
 * Telephone1 raise PropertyChanged, through SetProperty; the other properties are plain
 * auto-properties that notify nothing. Assign and the copy constructor clone one record into
 * another by reflection, so an editor can change a copy and write it back later. Telephone1
 * refuses values that contain letters.
 */
using System.ComponentModel;
using System;
using System.Reflection;

namespace ListDetail
{
    public class Customer : INotifyPropertyChanged
    {
        public Customer()
        {
            IsActive = null;
        }

        /// <summary>
        /// Builds a detached copy; IsSelected stays false because Assign skips it.
        /// </summary>
        public Customer(Customer copy)
        {
            Assign(copy);
        }

        public void Assign(Customer customer)
        {
            // Walks the public properties of Customer, not of the runtime type, so a newly added
            // read-write property is copied with no change here. Setters run as usual, so
            // notifying properties raise PropertyChanged on this object when the value differs,
            // and Telephone1 is checked again.
            foreach (var prop in typeof(Customer).GetProperties())
            {
                // Selection belongs to the list, so writing an edited copy back leaves the row's
                // selection as it was.
                if (prop.CanRead && prop.CanWrite && prop.Name != "IsSelected")
                {
                    var value = prop.GetValue(customer, null);
                    prop.SetValue(this, value, null);
                }
            }
        }

        bool m_isSelected;
        public bool IsSelected
        {
            get { return m_isSelected; }
            set { SetProperty("IsSelected", ref m_isSelected, value); }
        }

        public int Size { get; set; }

        public Nullable<bool> IsActive { get; set; }

        public Guid AccountId { get; set; }

        public string Address1_City { get; set; }

        public string Address1_Country { get; set; }

        public string Address1_Line1 { get; set; }

        public string Address1_PostalCode { get; set; }

        public string Address1_StateOrProvince { get; set; }

        public DateTime CreatedOn { get; set; }

        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// Always reads null and ignores writes, so Assign passes through it with no effect.
        /// </summary>
        public string NullValue
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public override string ToString()
        {
            return m_name;
        }

        string m_EMailAddress1;

        public string EMailAddress1
        {
            get { return m_EMailAddress1; }
            set { SetProperty("EMailAddress1", ref m_EMailAddress1, value); }
        }

        string m_name;

        public string Name
        {
            get { return m_name; }
            set { SetProperty("Name", ref m_name, value); }
        }

        public double Credit { get; set; }

        public DateTime LastContact { get; set; }

        public int StatusCode { get; set; }

        string m_telephone1;
        public string Telephone1
        {
            get { return m_telephone1; }
            set { 
                string upper = value == null ? null : value.ToUpper();
                string lower = value == null ? null : value.ToLower();
                // Any character with distinct upper and lower case forms makes the two strings
                // differ: "555-0100" passes, "555-CALL" throws. A null value gives null on both
                // sides and is accepted.
                if (string.Compare(upper, lower) != 0)
                {
                    throw new Exception("Illegal phone number");
                }
                SetProperty("Telephone1", ref m_telephone1, value);
            }
        }

        event PropertyChangedEventHandler propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { propertyChanged += value; }
            remove { propertyChanged -= value; }
        }


        /// <summary>
        /// Stores and notifies only when the value differs under the type's default equality.
        /// Setting Name to its current value raises nothing and returns false.
        /// </summary>
        protected bool SetProperty<T>(string name, ref T property, T value)
        {
            if (!System.Collections.Generic.EqualityComparer<T>.Default.Equals(property, value))
            {
                property = value;
                OnPropertyChanged(name);
                return true;
            }
            return false;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }



    }
}
