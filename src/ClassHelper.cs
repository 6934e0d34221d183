/*
 * Builds an instance from a type name by reflection. It returns null if the type is unknown, and
 * Create<T> also returns null if the instance is not a T.
 */
using System;
public static class ClassHelper
{
    public static object Create(string cname)
    {
        Type type = Type.GetType(cname);
        if (type != null)
            return Activator.CreateInstance(type); 
        return null;
    }
        
    public static object Create<T>(string cname)
    {
        object o = Create(cname);
        if (o is T)
            return o;
        return null;
    }
}
