/*
 * Holds the message text for an enum value that no case handles.
 */
namespace IXRARIX.Core.Properties
{
    public static class Resources
    {
        public const string AddedANewEnumValue = "A value was added to the enum without a case for it here.";
    }
}
