/*
 * Typed access to reference entities by id, with Get and Find variants, an active-type mode,
 * reset, property overrides and common values.
 */
using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	public interface IReference
	{
		List<T> GetAll<T>() where T : EntityRef;

		T Get<T>(InternedString id) where T : EntityRef;

		T Find<T>(InternedString id) where T : EntityRef;

		List<InternedString> GetAllIds<T>() where T : EntityRef;

		/// <summary>
		/// Returns the entities of one type keyed by id, typed as the EntityRef base.
		/// </summary>
		Dictionary<InternedString, EntityRef> GetRefDict<T>() where T : EntityRef;

		void SetActiveType<T>() where T : EntityRef;

		T GetActiveTypeEntity<T>(InternedString id) where T : EntityRef;

		T FindActiveTypeEntity<T>(InternedString id) where T : EntityRef;

		void Reset();

		T GetOverrideOrDefault<T>(InternedString id, string propertyName, T defaultValue);

		CommonValue<T> GetCommonValue<T>(InternedString id);

		CommonValue<T> GetCommonValue<T>(InternedString id, T defaultValue);
	}
}
