/*
 * Holds client-side reference data: entity objects loaded from XML tables and indexed by type and
 * id, plus shared common values and a schedule of timed property overrides. Parsing walks
 * reference, table, records and record elements. It resolves each records block's refClass to a
 * model type, then creates or updates one entity per record by setting its fields and properties
 * through cached reflection. New entities are registered under their own class and each ancestor
 * class. Parsing runs either in one call or as coroutines that yield between blocks; afterwards a
 * post-load pass clears and rebuilds each entity's cache.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Reflection;
using Zenmetor.AOps;
using Zenmetor.AOps.Coroutines;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;
using UnityEngine;

#endregion

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Reference data structure used at a client side
    /// </summary>
    [Serializable]
    public class Reference : IClientRuntimeReference, IReference
    {
        #region Fields

        /// <summary>
        /// Namespace prepended to a records block's refClass attribute to form the full type name,
        /// e.g. refClass "Item" resolves to Zenmetor.ContractKiller3.Model.Item.
        /// </summary>
        private const string CLASS_PREFIX = "Zenmetor.ContractKiller3.Model.";
        /// <summary>
        /// Property lookups per type and member name, filled lazily by GetCachedPropertyInfo; only
        /// successful lookups are stored.
        /// </summary>
        private Dictionary<Type, Dictionary<string, PropertyInfo>> _refClassPropertyCache;
        /// <summary>
        /// Field counterpart of the property cache, filled by GetCachedFieldInfo and cleared at the
        /// end of ParseTablesRoutine.
        /// </summary>
        private Dictionary<Type, Dictionary<string, FieldInfo>> _refClassFieldCache;
        /// <summary>
        /// Reused by ReadRecords for each record's attributes, so ReadRecords must not run twice at
        /// once on one instance.
        /// </summary>
        private Dictionary<string, string> _attributesCache; //cached there to avoid allocations

        /// <summary>
        /// Excluded from serialization; drives the nested table operations and the post-load and
        /// refresh coroutines, while ParseTables itself runs on Env.coroutineStarter.
        /// </summary>
        [NonSerialized]
        protected CoroutineStarter coroutineStarter;

        /// <summary>
        /// Entities by type, then by id. AddRef stores an entity under its own class and under each
        /// ancestor class too, so refs[typeof(EntityRef)] holds every entity added through
        /// ReadRecords.
        /// </summary>
        private Dictionary<Type, Dictionary<InternedString, EntityRef>> refs;
        /// <summary>
        /// Lazily built List&lt;T&gt; per type for GetAll, stored as object because T differs per
        /// entry; cleared after parsing and on Reset so the lists are rebuilt from refs.
        /// </summary>
        private Dictionary<Type, object> refsAsLists;
        /// <summary>
        /// Dictionary chosen by SetActiveType and searched by FindActiveTypeEntity; it is the same
        /// instance held in refs, or null when the type had no entities.
        /// </summary>
        private Dictionary<InternedString, EntityRef> _selectedTypeDict;
        private Type _selectedType;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates every collection up front; patchingSchedule stays null until
        /// ParsePatchingSchedule runs, which makes override lookups return null.
        /// </summary>
        public Reference()
        {
            overriddenProperties = new Dictionary<InternedString, HashSet<string>>();
            _refClassPropertyCache = new Dictionary<Type, Dictionary<string, PropertyInfo>>();
            _refClassFieldCache = new Dictionary<Type, Dictionary<string, FieldInfo>>();
            _attributesCache = new Dictionary<string, string>();

            coroutineStarter = new CoroutineStarter();
            refs = new Dictionary<Type, Dictionary<InternedString, EntityRef>>();
            refsAsLists = new Dictionary<Type, object>();
            _commonValues = new Dictionary<InternedString, ICommonValue>();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Drops cached reflection members so the next lookups query the types again.
        /// </summary>
        public void ResetReflectionCache()
        {
            _refClassFieldCache.Clear();
            _refClassFieldCache = new Dictionary<Type, Dictionary<string, FieldInfo>>();
            _refClassPropertyCache.Clear();
            _refClassPropertyCache = new Dictionary<Type, Dictionary<string, PropertyInfo>>();
        }


        /// <summary>
        /// Resets reference - removes all records
        /// </summary>
        public void Reset()
        {
            // Replaces rather than clears the map, so dictionaries already handed out by
            // GetRefDict or held as the active dictionary keep their old entries; SetActiveType
            // picks up the new map because it compares against GetRefDict. Reflection caches,
            // overriddenProperties and patchingSchedule are left as they are.
            refs = new Dictionary<Type, Dictionary<InternedString, EntityRef>>();
            refsAsLists.Clear();

            // Each common value is invalidated before the map is emptied; a later GetCommonValue
            // then creates a fresh instance with the new default.
            foreach (var value in _commonValues)
                value.Value.Invalidate();

            _commonValues.Clear();
        }

        /// <summary>
        ///   Sets the type of the active.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public void SetActiveType<T>()
            where T : EntityRef
        {
            Type t = typeof (T);
            // Re-reads the dictionary even when the type is unchanged, because Reset or a first
            // parse can replace or create the dictionary for the same type.
            if (t != _selectedType || this._selectedTypeDict != this.GetRefDict<T>())
            {
                this._selectedType = t;
                this._selectedTypeDict = this.GetRefDict<T>();
            }
        }

        /// <summary>
        /// Gets the entity with the given id.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public T GetActiveTypeEntity<T>(InternedString id)
            where T : EntityRef
        {
            // Ignores the active type and looks the id up in the full per-type map, returning null
            // when absent.
            T result = Find<T>(id);
            return result;
        }

        /// <summary>
        /// Gets the entity with the given id from the active type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public T FindActiveTypeEntity<T>(InternedString id)
            where T : EntityRef
        {
            EntityRef value = null;
            // Requires SetActiveType to have found a dictionary; if it stored null this line
            // throws NullReferenceException. The cast throws if the stored entity is not a T.
            if (_selectedTypeDict.TryGetValue(id, out value))
            {
                return (T) value;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Get the list of entities of given type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns>list of entities</returns>
        public List<T> GetAll<T>() where T : EntityRef
        {
            Type type = typeof (T);
            object list;
            // Built once per type and then reused, so the returned list is shared: callers that
            // change it change what later GetAll calls see until the cache is cleared.
            if (!refsAsLists.TryGetValue(type, out list))
            {
                Dictionary<InternedString, EntityRef> dict;
                if (refs.TryGetValue(type, out dict))
                {
                    list = new List<T>(dict.Count);
                    ((List<T>) list).AddRange(dict.Values.Cast<T>());
                }
                else
                {
                    // An unknown type also gets a cached empty list, which stays empty for that
                    // type until refsAsLists is cleared, even if entities are added in between.
                    list = new List<T>(0);
                }
                refsAsLists[type] = list;
            }
            return (List<T>) list;
        }


        public T Get<T>(InternedString id) where T : EntityRef
        {
            // Returns exactly what Find returns: null for an unknown type or id.
            T result = Find<T>(id);
            if (result == null)         
            return null;
            return result;
        }

        public T Find<T>(InternedString id) where T : EntityRef
        {
            Type type = typeof (T);
            Dictionary<InternedString, EntityRef> dict;
            // Matches the exact type key; because entities are also registered under ancestor
            // classes, asking with a base class finds subclass entities.
            if (refs.TryGetValue(type, out dict))
            {
                EntityRef result = null;
                if (dict.TryGetValue(id, out result))
                {
                    return (T) result;
                }
            }
            return null;
        }

        public Dictionary<InternedString, EntityRef> GetRefDict<T>()
            where T : EntityRef
        {
            Type type = typeof (T);
            Dictionary<InternedString, EntityRef> dict;
            // Returns the live dictionary from refs rather than a copy, or null when no entity of
            // that type was added.
            if (refs.TryGetValue(type, out dict))
            {
                return dict;
            }
            return null;
        }

        /// <summary>
        /// Get all ids of entities in given reference dictionary
        /// </summary>
        /// <typeparam name="T">Reference entity type</typeparam>
        /// <returns>list of requested keys</returns>
        public List<InternedString> GetAllIds<T>() where T : EntityRef
        {
            List<InternedString> allIds = new List<InternedString>();
            // Goes through GetAll, so the ids follow the order of the cached list for T.
            foreach (var currentEntity in GetAll<T>())
            {
                allIds.Add(currentEntity.id);
            }
            return allIds;
        }


        #endregion

        #region Non-public methods

        private void DeserializeField(EntityRef entity, string value, string refId, FieldInfo field)
        {
            // The result is assigned whenever the input string is non-null, including a null
            // result after DeserializeAttribute has logged a conversion failure.
            object tmpObject = DeserializeAttribute(value, field.FieldType, (InternedString) refId);
            if (value != null)
            {
                field.SetValue(entity, tmpObject);
            }
            else
            {
                throw new Exception(string.Format("Cannot import field/property value in {0}.{1}={2}", refId, field.Name,
                                                  value));
            }
        }


        private void DeserializeProperty(EntityRef entity, string value, string refId, PropertyInfo pi)
        {
            var obj = DeserializeAttribute(value, pi.PropertyType, (InternedString) refId);

            // Unlike the field path, a null conversion result throws here, with the id, property
            // name and raw value in the message.
            if (obj != null)
            {
                pi.SetValue(entity, obj, null);
            }
            else
            {
                throw new Exception(string.Format("Cannot import field/property value in {0}.{1}={2}", refId, pi.Name,
                                                  value));
            }
        }

        /// <summary>
        /// Copies every attribute of the current element into the dictionary, replacing its earlier
        /// contents, then moves the reader back to the element so following ReadToDescendant or
        /// ReadToNextSibling calls start from it. Returns true only when the element had at least
        /// one attribute.
        /// </summary>
        private bool ReadAttributes(XmlReader reader, Dictionary<string, string> attributes)
        {
            attributes.Clear();
            if (reader.MoveToFirstAttribute())
            {
                do
                {
                    // Add throws on a repeated name; well-formed XML cannot repeat an attribute on
                    // one element.
                    attributes.Add(reader.Name, reader.Value);
                } while (reader.MoveToNextAttribute());
            }
            return reader.MoveToElement();
        }

        /// <summary>
        /// Returns the public field of that name via Type.GetField, or null. Misses are not cached,
        /// so an attribute that maps to a property repeats the field lookup on every record.
        /// </summary>
        private FieldInfo GetCachedFieldInfo(Type type, string fieldName)
        {
            Dictionary<string, FieldInfo> cache = null;
            FieldInfo info = null;
            // Short-circuits: when the type has no inner cache yet, cache stays null and is
            // created below on the first successful lookup.
            if (!_refClassFieldCache.TryGetValue(type, out cache) || !cache.TryGetValue(fieldName, out info))
            {
                info = type.GetField(fieldName);
                if (info != null)
                {
                    if (cache == null)
                    {
                        cache = new Dictionary<string, FieldInfo>();
                        _refClassFieldCache.Add(type, cache);
                    }
                    cache.Add(fieldName, info);
                }
            }
            return info;
        }

        private PropertyInfo GetCachedPropertyInfo(Type type, string propertyName)
        {
            Dictionary<string, PropertyInfo> cache = null;
            PropertyInfo info = null;
            if (!_refClassPropertyCache.TryGetValue(type, out cache) || !cache.TryGetValue(propertyName, out info))
            {
                // Same scheme as the field cache: only found properties are stored, and misses are
                // looked up again each time.
                info = type.GetProperty(propertyName);
                if (info != null)
                {
                    if (cache == null)
                    {
                        cache = new Dictionary<string, PropertyInfo>();
                        _refClassPropertyCache.Add(type, cache);
                    }
                    cache.Add(propertyName, info);
                }
            }
            return info;
        }

        private void ReadRecords(XmlReader reader, Assembly assembly, string tableId)
        {
            // The refClass attribute sits on the records element the reader is positioned on.
            string refClassName = reader.GetAttribute("refClass");
            string refClassPath = CLASS_PREFIX + refClassName;
            // Looks only in the given assembly; a missing class aborts the whole parse with an
            // exception.
            Type type = assembly.GetType(refClassPath);
            if (type == null)
            {
                throw new Exception(string.Format("Entity class {0} not found in assembly.", refClassPath));
            }
            if (!reader.ReadToDescendant("record"))
            {
                return;
            }

            do
            {
                ReadAttributes(reader, _attributesCache);
                // Every record needs an id attribute, otherwise this indexer throws
                // KeyNotFoundException. The id attribute also runs through the member loop below,
                // so the entity type must expose a matching field or property.
                InternedString refId = (InternedString) _attributesCache["id"];
                EntityRef entity = null;
                bool newEntity = false;
                Dictionary<InternedString, EntityRef> refDictForType = null; //dictionary for given type of reference
                if (!refs.TryGetValue(type, out refDictForType))
                {
                    //we don't have entities of this type - so we have to make them
                    refDictForType = new Dictionary<InternedString, EntityRef>();
                    refs[type] = refDictForType;
                }

                // An id already present for this type is updated in place: later records overwrite
                // only the attributes they carry, and the entity is not registered again.
                if (!refDictForType.TryGetValue(refId, out entity))
                {
                    try
                    {
                        // Requires a public parameterless constructor; the cast throws
                        // InvalidCastException when the class does not derive from EntityRef,
                        // which is logged before being rethrown.
                        entity = (EntityRef) Activator.CreateInstance(type);
                        entity.reference = this;
                    }
                    catch (InvalidCastException e)
                    {
                        Debug.Log("Error creating " + type.ToString());
                        throw e;
                    }
                    newEntity = true;
                }
                // Stores the short class name as written in the XML, without CLASS_PREFIX.
                entity.refClass = (InternedString) refClassName;

                foreach (var kvp in _attributesCache)
                {
                    string fieldName = kvp.Key;
                    string attribute = kvp.Value;
                    // Empty attribute values are skipped and leave the member at its default or at
                    // the value set by an earlier record with the same id.
                    if (String.IsNullOrEmpty(attribute)) continue;
                    // Fields are tried before properties, so a field wins when both share the
                    // attribute name; an attribute matching neither throws.
                    var fi = GetCachedFieldInfo(type, fieldName);
                    if (fi != null)
                    {
                        DeserializeField(entity, attribute, (string) refId, fi);
                    }
                    else
                    {
                        PropertyInfo pi = GetCachedPropertyInfo(type, fieldName);
                        if (pi != null)
                        {
                            DeserializeProperty(entity, attribute, (string) refId, pi);
                        }
                        else
                        {
                            throw new Exception(string.Format("Invalid ref field/property: \"{0}\", for refClass \"{1}\"",
                                                              fieldName, refClassPath));
                        }
                    }
                }

                // Only newly created entities are indexed; AddRef also registers them under their
                // base classes.
                if (newEntity)
                {
                    AddRef(type, entity, refId);
                }

            } while (reader.ReadToNextSibling("record"));
        }

        /// <summary>
        /// Parses the whole stream in one call. The stream must be seekable, since it is rewound to
        /// the start first.
        /// </summary>
        public virtual void ParseTablesInRow(Stream xmlReference)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            var xmlSettings = new XmlReaderSettings();
            xmlSettings.IgnoreComments = true;
            xmlSettings.IgnoreWhitespace = true;
            xmlSettings.IgnoreProcessingInstructions = true;
            xmlSettings.ValidationType = ValidationType.None;
            xmlSettings.ValidationFlags = System.Xml.Schema.XmlSchemaValidationFlags.None;
            xmlReference.Seek(0, SeekOrigin.Begin);
            XmlReader reader = XmlReader.Create(xmlReference, xmlSettings);
            // After the first Read the reader sits on the document's first node, for example the
            // XML declaration that ReferenceMerger writes, and the root reference element is then
            // sought among its siblings.
            bool breakProcess = reader == null || !reader.Read();

            if (!breakProcess)
            {
                // Expected layout is reference, then table, then records carrying refClass, then
                // record elements carrying member values as attributes; a document with no
                // reference sibling or no table is left unread.
                if (reader.ReadToNextSibling("reference") && reader.ReadToDescendant("table"))
                {
                    do
                    {
                        ReadTableInRow(reader, assembly);
                    } while (reader.ReadToNextSibling("table"));
                    reader.ReadEndElement();
                }
            }

            // Discards GetAll lists built before or during parsing so new entities appear; unlike
            // ParseTablesRoutine, the reflection caches are kept.
            refsAsLists.Clear();
        }

        private void ReadTableInRow(XmlReader reader, Assembly assembly)
        {
            if (reader.Name != "table")
                return;

            string tableId = reader.GetAttribute("id");

            // Each records child is processed with its own refClass, so one table can hold several
            // entity classes.
            if (!reader.ReadToDescendant("records"))
                return;

            do
            {
                ReadRecords(reader, assembly, tableId);

            } while (reader.ReadToNextSibling("records"));
        }

        /// <summary>
        /// Coroutine form of ReadTableInRow that yields one frame before each records block,
        /// spreading a large table over frames.
        /// </summary>
        private IEnumerator ReadTable(XmlReader reader, Assembly assembly)
        {
            if (reader.Name != "table")
                yield break;

            string tableId = reader.GetAttribute("id");

            if (!reader.ReadToDescendant("records"))
                yield break;

            do
            {
                yield return null;
                ReadRecords(reader, assembly, tableId);

            } while (reader.ReadToNextSibling("records"));
        }

        public virtual IOperation ParseTables(Stream xmlReference)
        {
            // Wraps the routine in an operation driven by Env.coroutineStarter; the per-table
            // operations inside it use this instance's coroutineStarter.
            return UnityOperations.FromRoutine(ParseTablesRoutine(xmlReference), Env.coroutineStarter);
        }

        /// <summary>
        /// Unlike ParseTablesInRow, the stream is not rewound, so it must already be positioned at
        /// the start of the XML.
        /// </summary>
        public virtual IEnumerator ParseTablesRoutine(Stream xmlReference)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            XmlReaderSettings xmlSettings = new XmlReaderSettings();
            xmlSettings.IgnoreComments = true;
            xmlSettings.IgnoreWhitespace = true;
            xmlSettings.IgnoreProcessingInstructions = true;
            xmlSettings.ValidationType = ValidationType.None;
            xmlSettings.ValidationFlags = System.Xml.Schema.XmlSchemaValidationFlags.None;
            XmlReader reader = XmlReader.Create(xmlReference, xmlSettings);

            yield return null;
            bool breakProcess = reader == null || !reader.Read();

            if (!breakProcess)
            {
                if (reader.ReadToNextSibling("reference") && reader.ReadToDescendant("table"))
                {
                    do
                    {
                        // ReadTable shares this reader, so the loop waits until the table's
                        // operation finishes before moving the reader on to the next table
                        // sibling.
                        IOperation op = UnityOperations.FromRoutine(ReadTable(reader, assembly), coroutineStarter);
                        while (!op.isFinished)
                        {
                            yield return null;
                        }
                    } while (reader.ReadToNextSibling("table"));
                    reader.ReadEndElement();
                }

            }

            // Clears the GetAll lists and both reflection caches, so later lookups query the types
            // again.
            refsAsLists.Clear();
            _refClassFieldCache.Clear();
            _refClassPropertyCache.Clear();
        }

        public IOperation postLoadProcess()
        {
            return UnityOperations.FromRoutine(postLoadProcessCoroutine(), coroutineStarter);
        }

        /// <summary>
        /// Needs refs to contain the EntityRef key, that is at least one loaded entity, otherwise
        /// the indexer throws KeyNotFoundException; PostLoadProcessInRow goes through GetAll and
        /// simply does nothing in that case.
        /// </summary>
        protected IEnumerator postLoadProcessCoroutine()
        {
            // Clear cache in a separate loop to fix ordering issues when refs depend on the cache of other refs.
            foreach (EntityRef entity in refs[typeof (EntityRef)].Values)
            {
                entity.ClearCache();
            }

            // Stagger the cache stuff over frames, when doing this from Unity.
            float startTime = Time.realtimeSinceStartup;
            foreach (EntityRef entity in refs[typeof (EntityRef)].Values)
            {
                entity.CacheReference(this);

                float newTime = Time.realtimeSinceStartup;
                // Yields once more than 0.3 seconds of real time have passed since the last yield:
                // with entities taking 0.1 s each, the first yield comes after the fourth entity
                // (0.4 > 0.3), not after the third (0.3 is not greater).
                if (newTime - startTime > 0.3f)
                {
                    startTime = newTime;
                    yield return null;
                }
            }
        }

        public void PostLoadProcessInRow()
        {
            // Both passes enumerate the same cached list from GetAll, so every cache is cleared
            // before any entity re-caches itself.
            foreach (EntityRef entity in GetAll<EntityRef>())
            {
                entity.ClearCache();
            }

            foreach (EntityRef entity in GetAll<EntityRef>())
            {
                entity.CacheReference(this);
            }

        }

        public IOperation RefreshEntities()
        {
            return UnityOperations.FromRoutine(RefreshEntitiesCoroutine(), coroutineStarter);
        }

        protected IEnumerator RefreshEntitiesCoroutine()
        {
            // Stagger the cache stuff over frames, when doing this from Unity.
            float startTime = Time.realtimeSinceStartup;
            // Like postLoadProcessCoroutine, this throws KeyNotFoundException if no entity has
            // been loaded.
            foreach (EntityRef entity in refs[typeof (EntityRef)].Values)
            {
                IOverridableRef overridable = entity as IOverridableRef;
                if (null == overridable)
                {
                    // entity is not overridable, no refreshing is provided
                    continue;
                }
                overridable.Refresh();

                // The frame-time check is reached only after an overridable entity is refreshed,
                // so a long run of non-overridable entities never yields.
                float newTime = Time.realtimeSinceStartup;
                if (newTime - startTime > 0.3f)
                {
                    startTime = newTime;
                    yield return null;
                }
            }
        }

        public void RefreshEntitiesInRow()
        {
            // Same pass without frame staggering; it also requires the EntityRef key in refs.
            foreach (EntityRef entity in refs[typeof (EntityRef)].Values)
            {
                IOverridableRef overridable = entity as IOverridableRef;
                if (null != overridable)
                {
                    overridable.Refresh();
                }
            }
        }

        /// <summary>
        /// </summary>
        /// <param name="refClass">class of reference , actually a type in reference tables</param>
        /// <param name="refEntity"></param>
        /// <param name="refId"></param>
        protected void AddRef(Type refClass, EntityRef refEntity, InternedString refId)
        {
            // A null class adds nothing.
            if (refClass != null)
            {
                Dictionary<InternedString, EntityRef> refDictForType = null;
                if (!refs.TryGetValue(refClass, out refDictForType))
                {
                    refDictForType = new Dictionary<InternedString, EntityRef>();
                    refs[refClass] = refDictForType;
                }
                try
                {
                    // Dictionary.Add throws on a repeated id, and that is rethrown as
                    // InvalidOperationException naming the id and class. Because the entity is
                    // also added under each base class, two subclasses of one base using the same
                    // id collide at that base, after the entity was already stored under its own
                    // class.
                    refDictForType.Add(refId, refEntity);
                }
                catch (Exception)
                {
                    throw new InvalidOperationException(string.Format("Not unique reference id: {0} type: {1}", refId,
                                                                      refClass));
                }

                //handle inheritance	
                if (refClass.BaseType.BaseType != null)
                {
                    // Recurses while the base class has its own base, so for a chain Item :
                    // EntityRef : object the entity lands under Item and EntityRef but not under
                    // object.
                    AddRef(refClass.BaseType, refEntity, refId);
                }
            }
        }

        /// <summary>
        /// Deserializes given attribute
        /// </summary>
        /// <param name="strAttributeValue">serialized attribute</param>
        /// <param name="dstAttributeType">type of attribute to deserialize</param>
        /// <param name="refId">id of reference in GD</param>
        /// <returns>deserialized object</returns>
        private object DeserializeAttribute(string strAttributeValue, Type dstAttributeType, InternedString refId)
        {
            // Conversion is delegated to AttributeValueReader.Read; any exception is logged with
            // value, type and id and turned into a null result, leaving callers to decide whether
            // null is an error.
            object result = null;
            try
            {
                result = AttributeValueReader.Read(dstAttributeType, strAttributeValue);
            }
            catch (Exception e)
            {
                Debug.LogError(string.Format("FAILED PARSING ATTRIBUTE {0} of type {1} at {2}: {3}", strAttributeValue,
                                             dstAttributeType, refId, e.ToString()));
            }
            return result;
        }

        #endregion

        #region Common values

        /// <summary>
        /// Returns the value registered for the id, creating it with this default on first request;
        /// later defaults are ignored. If the id was first requested with another T, the as-cast
        /// yields null.
        /// </summary>
        public CommonValue<T> GetCommonValue<T>(InternedString id, T defaultValue)
        {
            ICommonValue value = null;
            // Throws away default value if the node already exists
            if (!_commonValues.TryGetValue(id, out value))
            {
                var theValue = new CommonValue<T>(id, this, defaultValue);
                _commonValues.Add(id, theValue);
                return theValue;
            }

            return value as CommonValue<T>;
        }

        public CommonValue<T> GetCommonValue<T>(InternedString id)
        {
            // default(T) becomes the stored default only when this is the first request for the
            // id.
            return GetCommonValue(id, default(T));
        }

        /// <summary>
        /// Common values by id, invalidated and emptied by Reset.
        /// </summary>
        private Dictionary<InternedString, ICommonValue> _commonValues;

        #endregion

        #region Reference patching

        /// <summary>
        /// Null until ParsePatchingSchedule runs; each call replaces it with a fresh schedule.
        /// </summary>
        public PatchingSchedule<ReferencePatch> patchingSchedule { get; protected set; }
        /// <summary>
        /// For each entity id, every attribute name that any override record sets, including id
        /// itself; GetPatchForProperty uses it to skip the time-based search. Keyed by id alone,
        /// not by class, and never cleared, so entries from earlier ParsePatchingSchedule calls
        /// remain.
        /// </summary>
        private Dictionary<InternedString, HashSet<string>> overriddenProperties;

        /// <summary>
        /// Logger for this class, built on LoggerSingleton and named "Reference".
        /// </summary>
        private class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("Reference");
            }
        }

        /// <summary>
        /// Reads one timing element: start and end are kept as raw strings, period is parsed into
        /// Timing.Period when present, and every is copied only when non-empty.
        /// </summary>
        private Timing ReadOverrideTiming(XmlReader reader)
        {
            Timing timing = new Timing();
            timing.strStart = reader.GetAttribute("start");
            timing.strEnd = reader.GetAttribute("end");
            string strPeriod = reader.GetAttribute("period");

            if (string.IsNullOrEmpty(strPeriod) == false)
                timing.period = (Timing.Period) EnumParseCache.Parse(typeof (Timing.Period), strPeriod);

            string strEvery = reader.GetAttribute("every");
            if (string.IsNullOrEmpty(strEvery) == false)
                timing.every = strEvery;

            return timing;
        }

        private void ReadOverrideRecords(XmlReader reader, Assembly assembly, string refClassName,
                                         Dictionary<InternedString, Dictionary<string, object>> entities)
        {
            Dictionary<string, string> attributes = new Dictionary<string, string>();
            // Each record's attributes are parsed against the class named by the enclosing records
            // element and stored under its id; the id entry is then removed, so the content holds
            // only overridden members.
            do
            {
                attributes.Clear();
                ReadAttributes(reader, attributes);
                Dictionary<string, object> parsedAttributes = ParseOverrideAttributes(attributes, assembly, refClassName);
                // Add throws when the same id appears twice in one override, even across different
                // records blocks, because all blocks share one content dictionary.
                entities.Add((InternedString) parsedAttributes["id"], parsedAttributes);
                parsedAttributes.Remove("id");
            } while (reader.ReadToNextSibling("record"));
        }

        private Dictionary<string, object> ParseOverrideAttributes(Dictionary<string, string> attributes,
                                                                   Assembly assembly, string refClassName)
        {
            var result = new Dictionary<string, object>();

            // The id attribute is required; a missing one throws KeyNotFoundException.
            string refId = attributes["id"];
            refClassName = CLASS_PREFIX + refClassName;

            Type type = assembly.GetType(refClassName);
            if (type == null)
                throw new Exception(string.Format("Entity class {0} not found in assembly.", refClassName));

            HashSet<string> patchedProperties = null;
            // Registers the id the first time any override mentions it.
            if (!overriddenProperties.TryGetValue((InternedString) refId, out patchedProperties))
            {
                patchedProperties = new HashSet<string>();
                overriddenProperties.Add((InternedString) refId, patchedProperties);
            }

            foreach (KeyValuePair<string, string> kvp in attributes)
            {
                object resultValue = null;

                FieldInfo fi = GetCachedFieldInfo(type, kvp.Key);
                if (fi != null)
                {
                    // A value that fails to convert is stored as null after DeserializeAttribute
                    // logs it, and the member still counts as overridden.
                    resultValue = DeserializeAttribute(kvp.Value, fi.FieldType, (InternedString) refId);
                }
                else
                {
                    PropertyInfo pi = GetCachedPropertyInfo(type, kvp.Key);
                    if (pi != null)
                    {
                        resultValue = DeserializeAttribute(kvp.Value, pi.PropertyType, (InternedString) refId);
                    }
                    else
                    {
                        throw new Exception(string.Format("Could not deserialize attribute {0} of entity type {1}",
                                                          kvp.Key, refClassName));
                    }
                }
                // HashSet.Add ignores a name already recorded by an earlier patch.
                patchedProperties.Add(kvp.Key);
                result.Add(kvp.Key, resultValue);
            }

            return result;
        }

        /// <summary>
        /// Builds one patch from an override element, first its timings list and then the records
        /// grouped into records blocks; the patch is appended whether or not any timing or record
        /// was found.
        /// </summary>
        private void ReadOverrideTableInRow(XmlReader reader, Assembly assembly)
        {
            PatchingSchedule<ReferencePatch>.Patch<ReferencePatch> patch = new PatchingSchedule<ReferencePatch>.Patch<ReferencePatch>
                                                                               {
                                                                                   timings = new List<Timing>(),
                                                                                   patchContent = new ReferencePatch()
                                                                               };
            //read timings
            if (reader.ReadToDescendant("timings") && reader.ReadToDescendant("timing"))
            {
                do
                {
                    patch.timings.Add(ReadOverrideTiming(reader));
                } while (reader.ReadToNextSibling("timing"));
            }

            // Alias to the patch's content map, so records from every block go into the same
            // dictionary.
            Dictionary<InternedString, Dictionary<string, object>> content = patch.patchContent.content;

            //read records
            if (reader.ReadToNextSibling("records"))
            {
                do
                {
                    string refClass = reader.GetAttribute("refClass");
                    if (reader.ReadToDescendant("record"))
                    {
                        ReadOverrideRecords(reader, assembly, refClass, content);
                    }
                } while (reader.ReadToNextSibling("records"));
            }

            // Patches are kept in document order; GetPatchForProperty searches ongoing patches
            // from last to first.
            patchingSchedule.patches.Add(patch);
        }

        /// <summary>
        /// Expected layout is reference_override, then override elements, each holding timings with
        /// timing children followed by records blocks with record children. The stream is read from
        /// its current position.
        /// </summary>
        public void ParsePatchingSchedule(Stream xmlReferenceOverride)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            patchingSchedule = new PatchingSchedule<ReferencePatch>{
                patches = new List<PatchingSchedule<ReferencePatch>.Patch<ReferencePatch>>()
                };

            var xmlSettings = new XmlReaderSettings{
                IgnoreComments = true,
                IgnoreWhitespace = true,
                IgnoreProcessingInstructions = true,
                ValidationType = ValidationType.None,
                ValidationFlags = System.Xml.Schema.XmlSchemaValidationFlags.None
                };
            XmlReader reader = XmlReader.Create(xmlReferenceOverride, xmlSettings);
            // As in ParseTablesInRow, the root is sought among the siblings of the first node
            // read.
            bool breakProcess = reader == null || !reader.Read();

            if (!breakProcess)
            {
                if (reader.ReadToNextSibling("reference_override") && reader.ReadToDescendant("override"))
                {
                    do
                    {
                        ReadOverrideTableInRow(reader, assembly);
                    } while (reader.ReadToNextSibling("override"));
                }
            }
        }

        public T GetOverrideOrDefault<T>(InternedString id, string propertyName, T defaultValue)
        {
            PatchingSchedule<ReferencePatch>.OngoingPatch patch = GetPatchForProperty(id, propertyName);

            if (patch == null) // no patch found
                return defaultValue;
            // The indexing succeeds because GetPatchForProperty returns only a patch whose content
            // holds this id and property; the cast throws InvalidCastException if the stored value
            // is not a T, and a stored null is returned for reference types instead of the
            // default.
            T result = (T) patch.patchContent.content[id][propertyName];
            return result;
        }

        public PatchingSchedule<ReferencePatch>.OngoingPatch GetPatchForProperty(InternedString id, string propertyName)
        {
            // Each early return means no override applies: no schedule parsed, no server clock,
            // the id or property never appearing in any override, or no patch ongoing now.
            if (patchingSchedule == null)
                return null;

            if (Env.serverTime == null)
                return null;

            if (overriddenProperties.ContainsKey(id) == false || overriddenProperties[id].Contains(propertyName) == false)
                return null;

            List<PatchingSchedule<ReferencePatch>.OngoingPatch>
                ongoingPatches = patchingSchedule.GetOngoingPatches(Env.serverTime.UtcNow);

            if (ongoingPatches == null || ongoingPatches.Count == 0)
                return null;

            // Scans from the end, so when several ongoing patches set the same property the one
            // latest in the returned list wins: with patches 0 and 2 both overriding it, patch 2
            // is returned.
            for (var i = ongoingPatches.Count - 1; i >= 0; --i)
            {
                Dictionary<string, object> entities = null;
                if (ongoingPatches[i].patchContent.content.TryGetValue(id, out entities) && entities.ContainsKey(propertyName))
                    return ongoingPatches[i];
            }

            return null;
        }

        #endregion
    }
}
