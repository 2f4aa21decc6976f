/*
 * Three vertical alignment values. Top is the default because it is zero.
 */
namespace ThrottleLibrary.model.layout
{
    public enum RowAlignment { Top, Middle, Bottom }
}
