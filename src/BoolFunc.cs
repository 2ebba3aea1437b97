/*
 * Builds combinators over parameterless bool delegates. All, Any and Not return new closures that
 * call their inputs again on every invocation, while True(funcs) evaluates at once.
 */
using System;
using System.Linq;

public class BoolFunc
{

    public static Func<bool> TRUE = True;
    public static Func<bool> FALSE = False;

    public static bool True()
    {
        return true;
    }

    public static bool True(params Func<bool>[] funcs)
    {
        // Gives true only if no delegate returns false. It stops at the first false, and an empty
        // list gives true.
        return !funcs.Any(f => !f());
    }

    public static bool False()
    {
        return false;
    }

    public static Func<bool> All(params Func<bool>[] funcs)
    {
        return All(true, funcs);
    }

    public static Func<bool> All(bool value, params Func<bool>[] funcs)
    {
        return () => !funcs.Any(f => f() != value);
    }

    public static Func<bool> Any(params Func<bool>[] funcs)
    {
        return Any(true, funcs);
    }

    public static Func<bool> Any(bool value, params Func<bool>[] funcs)
    {
        return () => funcs.Any(f => f() == value);
    }

    public static Func<bool> Not(Func<bool> func)
    {
        return () => !func();
    }

    public static Func<bool> Not(Func<bool> func, params Func<bool>[] funcs)
    {
        // Works as NOR: true only when func and every extra delegate return false. If func returns
        // true, the rest are never called.
        return () => !func() && !funcs.Any(f => f());
    }

}
