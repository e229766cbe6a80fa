/*
 * The three kinds a Computer's infcomp property can hold.
 */
namespace ClassLibrary1
{
    public enum ComputerType
    {
        Desktop,
        Notebook,
        Workstation
    }
}
