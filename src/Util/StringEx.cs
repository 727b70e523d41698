/// <summary>
/// string.IsNullOrEmpty as an extension, so that it also reads as s.IsNullOrEmpty().
/// </summary>
public static class StringEx
{
    public static bool IsNullOrEmpty(this string value)
    {
        return string.IsNullOrEmpty(value);
    }
}
