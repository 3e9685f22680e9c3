/*
 * Holds a named, grouped double. Initialize sets all three properties and returns the same
 * instance, so creation and setup fit in one expression.
 */
namespace Lornevia.CommonAndInterfaces.Utility.Parameter.User
{
    public class DoubleParameter
    {
        public string Name { get; private set; }

        public string Group { get; private set; }

        public double Value { get; set; }

        public DoubleParameter Initialize(string name, string group, double defaultValue)
        {
            Name = name;
            Group = group;
            Value = defaultValue;
            return this;
        }
    }
}
