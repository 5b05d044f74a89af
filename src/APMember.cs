/*
 * Holds one member's name, email and created and updated values as strings; each backing field
 * starts empty, so reads return null only after null is assigned.
 */
namespace gallenex
{
    public class APMember
    {
        private string _name = string.Empty;
        public string name { get { return _name; } set { _name = value; } }

        private string _email = string.Empty;
        public string email { get { return _email; } set { _email = value; } }

        private string _created = string.Empty;
        public string created { get { return _created; } set { _created = value; } }

        private string _updated = string.Empty;
        public string updated { get { return _updated; } set { _updated = value; } }
    }
}
