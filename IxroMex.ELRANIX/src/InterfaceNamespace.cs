namespace IxroMex.ELRANIX.Interface
{
    // Only gives the IxroMex.ELRANIX.Interface namespace, which SearchPanelClinics.cs imports, a type.
    public class InterfaceNamespace
    {
    }
}
