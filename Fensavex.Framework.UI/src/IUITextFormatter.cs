/*
 * Turns a value into display text, guided by a format data string.
 */
namespace Fensavex.Framework.UI
{
    public interface IUITextFormatter
    {
        string Format(object value, string formatData);
    }
}
