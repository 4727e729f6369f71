namespace IxroMex.ELRANIX.Model
{
    // Only gives the IxroMex.ELRANIX.Model namespace, which UpdateStaffNextOfKin.cs imports, a type.
    public class ModelNamespace
    {
    }
}
