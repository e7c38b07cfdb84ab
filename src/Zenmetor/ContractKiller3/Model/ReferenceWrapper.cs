/*
 * Exposes a Reference through IClientRuntimeReference by passing each call straight to the wrapped
 * instance. ReleaseReference is the only member with its own logic: it detaches every entity,
 * resets the reference and drops the wrapper's hold on it. After that, every other member
 * dereferences a null field and throws NullReferenceException, so release must be the last call.
 */
using System.Collections.Generic;
using System.IO;
using Zenmetor.AOps;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Holds exactly one Reference, set by the constructor and cleared only by ReleaseReference.
    /// </summary>
    public class ReferenceWrapper : IClientRuntimeReference
    {
        private Reference _reference;

        public ReferenceWrapper(Reference reference)
        {
            this._reference = reference;
        }

        /// <summary>
        /// Clears each entity's back-link to the reference before Reset. Entities still held
        /// elsewhere then stop pointing at the emptied reference. Both the entity list and the
        /// reset are taken from the reference before the field is nulled.
        /// </summary>
        public void ReleaseReference()
        {
            List<EntityRef> entityRefs = _reference.GetAll<EntityRef>();
            foreach (var entityRef in entityRefs)
            {
                entityRef.reference = null;
            }
            _reference.Reset();
            _reference = null;
        }

        #region IReference
        /// <summary>
        /// Pass-through region: results, defaults and errors all come from the wrapped Reference,
        /// and the wrapper adds no caching or checks.
        /// </summary>
        public PatchingSchedule<ReferencePatch> patchingSchedule
        {
            get { return _reference.patchingSchedule; }
        }

        public IOperation postLoadProcess()
        {
            return _reference.postLoadProcess();
        }

        public void PostLoadProcessInRow()
        {
            _reference.PostLoadProcessInRow();
        }

        public IOperation RefreshEntities()
        {
            return _reference.RefreshEntities();
        }

        public void RefreshEntitiesInRow()
        {
            _reference.RefreshEntitiesInRow();
        }

        public void ParsePatchingSchedule(Stream xmlReferenceOverride)
        {
            _reference.ParsePatchingSchedule(xmlReferenceOverride);
        }

        public PatchingSchedule<ReferencePatch>.OngoingPatch GetPatchForProperty(InternedString id, string propertyName)
        {
            return _reference.GetPatchForProperty(id, propertyName);
        }

        public void Reset()
        {
            _reference.Reset();
        }

        public void ResetReflectionCache()
        {
            _reference.ResetReflectionCache();
        }

        public void SetActiveType<T>() where T : EntityRef
        {
            _reference.SetActiveType<T>();
        }

        public T GetActiveTypeEntity<T>(InternedString id) where T : EntityRef
        {
            return _reference.GetActiveTypeEntity<T>(id);
        }

        public T FindActiveTypeEntity<T>(InternedString id) where T : EntityRef
        {
            return _reference.FindActiveTypeEntity<T>(id);
        }

        public List<T> GetAll<T>() where T : EntityRef
        {
            return _reference.GetAll<T>();
        }

        public T Get<T>(InternedString id) where T : EntityRef
        {
            return _reference.Get<T>(id);
        }

        public T Find<T>(InternedString id) where T : EntityRef
        {
            return _reference.Find<T>(id);
        }

        public List<InternedString> GetAllIds<T>() where T : EntityRef
        {
            return _reference.GetAllIds<T>();
        }

        public Dictionary<InternedString, EntityRef> GetRefDict<T>() where T : EntityRef
        {
            return _reference.GetRefDict<T>();
        }

        /// <summary>
        /// defaultValue is passed straight through; the wrapper applies no fallback of its own.
        /// </summary>
        public T GetOverrideOrDefault<T>(InternedString id, string propertyName, T defaultValue)
        {
            return _reference.GetOverrideOrDefault<T>(id, propertyName, defaultValue);
        }

        public CommonValue<T> GetCommonValue<T>(InternedString id)
        {
            return _reference.GetCommonValue<T>(id);
        }

        public CommonValue<T> GetCommonValue<T>(InternedString id, T defaultValue)
        {
            return _reference.GetCommonValue<T>(id, defaultValue);
        }
        #endregion IReference
    }
}
