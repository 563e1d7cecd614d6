// Stand-in for Apple's Objective-C runtime selector type.
namespace ObjCRuntime
{
    public class Selector
    {
        public Selector(string name) { Name = name; }

        public string Name { get; private set; }

        public override bool Equals(object obj) { var other = obj as Selector; return other != null && other.Name == Name; }
        public override int GetHashCode() { return Name.GetHashCode(); }
    }
}
