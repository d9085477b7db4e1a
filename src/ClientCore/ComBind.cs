using System;

// Marks a method as a UI button handler. It is in the global namespace because UISettlement uses it
// without importing ClientCore.
[AttributeUsage(AttributeTargets.Method)]
public class ComBind : Attribute
{
}
