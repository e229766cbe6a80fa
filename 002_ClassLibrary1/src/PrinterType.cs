/*
 * The two values a Printer's type property can take.
 */
namespace ClassLibrary1
{
    public enum PrinterType
    {
        Laser,
        Ink
    }
}
