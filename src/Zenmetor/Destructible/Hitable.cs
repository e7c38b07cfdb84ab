using UnityEngine;

namespace Zenmetor.Destructible
{
	/// <summary>
	/// A part that a shot can hit (a collider's object): it names its surface, for the hit effect,
	/// and the Destructible that takes the damage, found up the hierarchy when not set.
	/// </summary>
	public class Hitable : MonoBehaviour
	{
		/// <summary>
		/// A physic material named after one of these sets the surface of its collider directly.
		/// </summary>
		public enum SurfaceType
		{
			Stone,
			Metal,
			Wood,
			Flesh,
			Custom1,
			Custom2,
			Custom3,
			Custom4,
			Custom5,
			Custom6,
			Custom7,
		}

		[SerializeField]
		private SurfaceType _surfaceType = SurfaceType.Stone;

		[SerializeField]
		private Destructible _destructible;

		public Destructible destructible
		{
			get
			{
				if (_destructible == null)
					_destructible = GetComponentInParent<Destructible>();
				return _destructible;
			}
		}

		public SurfaceType GetSurfaceType()
		{
			return _surfaceType;
		}

		public void OverrideSurfaceType(SurfaceType surfaceType)
		{
			_surfaceType = surfaceType;
		}
	}
}
