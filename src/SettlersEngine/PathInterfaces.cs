/*
 * An index slot for objects, and a walkability test against caller-supplied context.
 */
namespace SettlersEngine {
    public interface IIndexedObject {
        int Index { get; set; }
    }

    public interface IPathNode<TUserContext> {
        bool IsWalkable(TUserContext inContext);
    }
}
