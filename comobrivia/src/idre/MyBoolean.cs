/*
 * Wraps a bool in a reference object, so every holder of the same instance sees values changed
 * through set.
 */
using System;

namespace com.obrivia.idre
{
[Serializable]
public sealed class MyBoolean
{
    internal Boolean Value;

    public MyBoolean()
    {
        Value = false;
    }

    public MyBoolean(Boolean Val)
    {
        Value = Val;
    }

    public void set(Boolean NewVal)
    {
        Value = NewVal;
    }

    public Boolean get()
    {
        return Value;
    }
}
}
