/*
 * Converters from a JSON-side value to a target value, in typed and untyped forms.
 */
namespace LitJson
{
    public delegate TValue ImporterFunc<TJson, TValue>(TJson input);
    internal delegate object ImporterFunc(object input);
}
