/*
 * Marks an edit as Modify (0) or Add (1); Edit is an alias of Modify.
 */
namespace SmartPhoneBoxApp.Common
{
    public enum EditType
    {
        Modify,
        Add,
        Edit = Modify
    }
}
