/*
 * Numbers the selection, grouping, owner-mapping and object-type actions of older projects. It is
 * marked obsolete for use only when reading them.
 */
namespace ZalriLio.SQLCompare.Engine
{
    [System.Obsolete("This should only be used when deserializing old SC projects")]
    public enum UserAction
    {
        None = 0,
        SelectAll = 1,
        SelectItem = 2,
        DeselectAll = 3,
        DeselectItem = 4,
        DeselectGroup = 5,
        SelectGroup = 6,
        MapOwners = 7,
        UnmapOwners = 8,
        SelectObjectType = 9,
        DeselectObjectType = 10

    }
}
