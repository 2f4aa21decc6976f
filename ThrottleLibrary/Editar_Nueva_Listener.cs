/*
 * Callback contract whose implementers supply a parameterless LoadCategories method for others to
 * invoke.
 */
namespace ThrottleLibrary
{
    public interface Editar_Nueva_Listener
    {
        void LoadCategories();
    }
}
