/*
 * Base for refs linked into a graph of parents and children by id. Each node's caching resolves
 * its parent ids and adds itself to each parent's children. So a node's Children list is complete
 * only after all of its children have been cached.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    using StringInterning;
    using System.Collections.Generic;

    public abstract class TreeNodeRef : EntityRef
    {
        public List<InternedString> parent;
        protected List<TreeNodeRef> _children = new List<TreeNodeRef>(0);
        protected List<TreeNodeRef> _parents = new List<TreeNodeRef>(0);

        public List<TreeNodeRef> Parents
        {
            get { return _parents; }
        }

        public List<TreeNodeRef> Children
        {
            get { return _children; }
        }

        public override void CacheReference(IReference reference)
        {
            base.CacheReference(reference);
            if (parent != null && parent.Count > 0)
            {
                MakeLinks(reference);
            }
        }

        private void MakeLinks(IReference reference)
        {
            for (int i = 0; i < parent.Count; i++)
            {
                // Every parent id must resolve to a TreeNodeRef; the result is used without a null
                // check.
                TreeNodeRef parentUpgrade = reference.Get<TreeNodeRef>(parent[i]);
                // Links both ways. A parent id listed twice adds the pair twice, and caching a
                // node again adds the links again.
                parentUpgrade._children.Add(this);
                _parents.Add(parentUpgrade);
            }
        }
    }
}
