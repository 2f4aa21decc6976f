/*
 * Three horizontal alignment values. Left is the default because it is zero.
 */
namespace ThrottleLibrary.model.layout
{
    public enum ColumnAlignment { Left, Middle, Right }
}
