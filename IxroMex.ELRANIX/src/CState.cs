/*
 * Pairs a state code with its state name, both as strings.
 */
namespace IxroMex.ELRANIX
{
    public class CState
    {
        public string statecode { get; set; }
        public string state { get; set; }
    }
}
