/*
 * Keeps the single in-memory customer collection, loads it lazily on first access and writes it
 * back to isolated storage as XML. Instance reads the saved file when one exists, and otherwise
 * the seed copy embedded in the assembly. Pages change Items and set IsDirty. Save, called by App
 * on deactivation and closing, writes only when that flag is set.
 */
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace ListDetail
{
    public class Customers
    {
        const string StoragePath = "customers.xml";

        /// <summary>
        /// Each customer serializes as a Customer element directly under the root, with no element
        /// wrapping the collection.
        /// </summary>
        [XmlElement("Customer")]
        public ObservableCollection<Customer> Items { get; set; }

        /// <summary>
        /// Not serialized, so a freshly loaded instance starts clean.
        /// </summary>
        [XmlIgnore]
        public bool IsDirty { get; set; }

        static Customers InstanceField = null;

        public static Customers Instance
        {
            get
            {
                if (InstanceField == null)
                {
                    using (System.IO.IsolatedStorage.IsolatedStorageFile storage = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        if (storage.FileExists(StoragePath))
                        {
                            using (System.IO.IsolatedStorage.IsolatedStorageFileStream stream = storage.OpenFile(StoragePath, System.IO.FileMode.Open))
                            {
                                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(Customers));
                                InstanceField = (Customers)serializer.Deserialize(stream);
                            }
                        }
                        else
                        {
                            // The resource name is built from the namespace, giving
                            // ListDetail.Data.customers.xml.
                            using (System.IO.Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(string.Format("{0}.Data.{1}", typeof(Customers).Namespace, StoragePath)))
                            {
                                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(Customers));
                                InstanceField = (Customers)serializer.Deserialize(stream);
                            }
                        }
                    }
                }
                return InstanceField;
            }
        }

        public static void Save()
        {
            // Does nothing if Instance was never read or nothing has changed since the last save.
            if (InstanceField != null && InstanceField.IsDirty)
            {
                using (System.IO.IsolatedStorage.IsolatedStorageFile storage = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // FileMode.Create replaces any earlier file, so the stored XML holds only the
                    // current collection.
                    using (System.IO.IsolatedStorage.IsolatedStorageFileStream stream = storage.OpenFile(StoragePath, System.IO.FileMode.Create))
                    {
                        System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(Customers));
                        serializer.Serialize(stream, InstanceField);
                    }
                }
                InstanceField.IsDirty = false;
            }
        }

    }
}
