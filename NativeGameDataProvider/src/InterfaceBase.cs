/*
 * Wraps any object and forwards equality, hashing and text to it, so two wrappers are equal when
 * their wrapped objects are. Subclasses pass that object to the protected constructor, then look
 * up its members by name and type through reflection. The required lookups throw
 * NotImplementedException naming the missing member.
 */
namespace NativeGameDataProvider {
public class InterfaceBase {
    internal object target;
    public bool Equals(InterfaceBase obj)
    {
        if (obj == null) {
            return false;
        }
        return target.Equals(obj.target);
    }
    public override bool Equals(object obj)
    {
        // An argument that is not a wrapper becomes null and so compares unequal.
        return Equals(obj as InterfaceBase);
    }
    public override int GetHashCode()
    {
        return target.GetHashCode();
    }
    public override string ToString()
    {
        return target.ToString();
    }
    protected InterfaceBase(object target)
    {
        this.target = target;
    }
    protected System.Reflection.PropertyInfo FindProperty(string name, System.Type returnType)
    {
        System.Reflection.PropertyInfo p = target.GetType().GetProperty(name, returnType);
        if (p == null) {
            throw new System.NotImplementedException(name);
        }
        if (! p.CanRead) {
            throw new System.NotImplementedException(name);
        }
        return p;
    }
    protected System.Reflection.PropertyInfo FindPropertyIfExists(string name, System.Type returnType)
    {
        System.Reflection.PropertyInfo p = target.GetType().GetProperty(name, returnType);
        // A property that exists but cannot be read is treated as absent and yields null rather
        // than an exception.
        if (p != null && !(p.CanRead)) {
            return null;
        }
        return p;
    }
    protected System.Reflection.MethodInfo FindMethod(string name, System.Type[] arguments) {
        System.Reflection.MethodInfo p = target.GetType().GetMethod(name, arguments);
        if (p == null) {
            throw new System.NotImplementedException(name);
        }
        return p;
    }
}
}
