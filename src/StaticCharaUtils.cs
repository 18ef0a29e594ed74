/*
 * Holds one shared CompareFindList so callers can reuse a single comparer.
 */
using chUtils;

public static class StaticCharaUtils
{
    public static CompareFindList CompareFindListInstance = new CompareFindList();


}
