/*
 * Holds vendor name, node and method; an empty or null name falls back to Method.
 */
namespace DE.Model.VO
{
    public class VendorVO : ValueObjectBase
    {
        private string _name = string.Empty;

        public string Name
        {
            get => _name;
            set
            {
                // Method is read at assignment, so set Method before Name.
                if (value == null || value == string.Empty) _name = Method;
                else _name = value;
            }
        }

        public string NodeID { get; set; }

        public string Method { get; set; }
    }
}
