/*
 * Holds fixed Id/Label pairs for customer sizes, both as a shared static list and as a list type
 * that builds its own copy.
 */
using System.Collections.Generic;

namespace ListDetail
{
    public class CustomerSize
    {
        public static List<CustomerSize> Instance = new List<CustomerSize> 
        {
            new CustomerSize { Id = 0, Label = "Medium"}, 
            new CustomerSize { Id = 1, Label = "Small"}, 
            new CustomerSize { Id = 2, Label = "Large"}, 
            new CustomerSize { Id = 3, Label = "F500"} 
        };

        public int Id { get; set; }
        public string Label { get; set; }
    }

    public class CustomerSizes : List<CustomerSize>
    {
        /// <summary>
        /// Fills each new list with the same four pairs as Instance. Changing one without the other
        /// makes the two disagree.
        /// </summary>
        public CustomerSizes()
        {
            Add(new CustomerSize { Id = 0, Label = "Medium" });
            Add(new CustomerSize { Id = 1, Label = "Small" });
            Add(new CustomerSize { Id = 2, Label = "Large" });
            Add(new CustomerSize { Id = 3, Label = "F500" });
        }
    }
}
