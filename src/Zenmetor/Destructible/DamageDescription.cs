/*
 * Carries a hit's damage and how it splits across target kinds. A base amount has multipliers for
 * humans, turrets and explosives, which are read back as products, alongside stun, critical, cover
 * damage and an optional robot shield description. Subclasses add what each source knows: an
 * explosion's origin, a knife's strength and direction, or a projectile's impact direction,
 * position and physical strength. Subclass data has private setters and is fixed at construction;
 * nothing validates any value.
 */
using UnityEngine;

namespace Zenmetor.Destructible
{
	public class DamageDescription 
	{
		/// <summary>
		/// Shield settings, stored as given and possibly null; this class does not read them.
		/// </summary>
		public class RobotShieldDesc
		{
			public float damage;
			public float distortion;
			public float bleedThrough;
			public bool isCritical;
		}

		public float damage {
			get;
			set;
		}
		
		public float human_multiplier {
			get;
			set;
		}
		
		public float turrets_multiplier {
			get;
			set;
		}
		
		public float explosives_multiplier {
			get;
			set;
		}

		public bool stun {
			get;
			set;
		}

		public bool critical {
			get;
			set;
		}

		public float cover_damage
		{
			get;
			set;
		}

		/// <summary>
		/// The single-argument form leaves every multiplier at 0, so human_damage, turrets_damage
		/// and explosives_damage stay 0 until the multipliers are set.
		/// </summary>
		public DamageDescription(float dmg)
		{
			damage = dmg;
		}
		
		/// <summary>
		/// Sets cover_damage to 0. A call whose fifth argument is a bool resolves here, while a
		/// float fifth argument selects the next overload.
		/// </summary>
		public DamageDescription(float dmg, float hum_mlt, float tur_mlt, float expl_mlt, bool need_stun, bool critical_, RobotShieldDesc rsDecs = null)
		{
			damage = dmg;
			human_multiplier = hum_mlt;
			turrets_multiplier = tur_mlt;
			explosives_multiplier = expl_mlt;
			stun = need_stun;
			cover_damage = 0;
			critical = critical_;
			robot_shield_desc = rsDecs;
		}

		public DamageDescription(float dmg, float hum_mlt, float tur_mlt, float expl_mlt, float coverDamage,bool need_stun = false, bool critical_ = false, RobotShieldDesc rsDecs = null)
		{
			damage = dmg;
			human_multiplier = hum_mlt;
			turrets_multiplier = tur_mlt;
			explosives_multiplier = expl_mlt;
			stun = need_stun;
			cover_damage = coverDamage;
			critical = critical_;
			robot_shield_desc = rsDecs;
		}

		/// <summary>
		/// Each getter recomputes from current values. Example: damage 50 with human_multiplier 1.5
		/// gives human_damage 75.
		/// </summary>
		public float human_damage{
			get{return damage * human_multiplier;}
		}
		public float turrets_damage{
			get{return damage * turrets_multiplier;}
		}
		public float explosives_damage{
			get{return damage * explosives_multiplier;}
		}

		public RobotShieldDesc robot_shield_desc;

	};

	public class ExplosiveDamageDescription : DamageDescription {
		public Vector3 sourcePosition {
			get;
			private set;
		}

		public ExplosiveDamageDescription(float dmg, float hum_mlt, float tur_mlt, float expl_mlt, bool needStun, Vector3 sourcePosition) :
			base(dmg, hum_mlt, tur_mlt, expl_mlt, needStun, false, null) {
			// Explosions damage cover by the full base damage, replacing the 0 set by the base
			// constructor.
			this.cover_damage = dmg;
			this.sourcePosition = sourcePosition;
		}

		/// <summary>
		/// This form takes cover damage separately and also passes the shield description through.
		/// </summary>
		public ExplosiveDamageDescription(float dmg, float hum_mlt, float tur_mlt, float expl_mlt, float coverDamage, bool needStun, Vector3 sourcePosition, RobotShieldDesc rsDecs) :
			base(dmg, hum_mlt, tur_mlt, expl_mlt, coverDamage, needStun, false, rsDecs) {
			this.sourcePosition = sourcePosition;
		}
	}
	
	public class KnifeDamageDescription : DamageDescription {
		public float strength {
			get;
			private set;
		}

		public Vector3 direction {
			get;
			private set;
		}

		/// <summary>
		/// Knife hits are never critical and carry no shield description; cover_damage stays 0.
		/// </summary>
		public KnifeDamageDescription(float dmg, float hum_mlt, float tur_mlt, float expl_mlt, bool needStun, float strength, Vector3 direction) :
			base(dmg, hum_mlt, tur_mlt, expl_mlt, needStun, false, null) {

			this.direction = direction;
			this.strength = strength;
		}
	}
	
	public class ProjectileDamageDescription : DamageDescription {
		public Vector3 ImpactDirection {
			get;
			private set;
		}

		public Vector3 ImpactPosition
		{
			get;
			private set;
		}

		public float PhysicalStrength {
			get;
			private set;
		}

		/// <summary>
		/// strength defaults to 1, and the overload without cover damage below leaves cover_damage
		/// at 0.
		/// </summary>
		public ProjectileDamageDescription(float dmg, float hum_mlt, float tur_mlt, float expl_mlt, float coverDamage, bool needStun, bool critical, Vector3 direction, Vector3 position, float strength = 1f, RobotShieldDesc rsDecs = null) :
			base(dmg, hum_mlt, tur_mlt, expl_mlt, coverDamage, needStun, critical, rsDecs) {

			ImpactDirection = direction;
			ImpactPosition = position;
			PhysicalStrength = strength;
		}

		public ProjectileDamageDescription(float dmg, float hum_mlt, float tur_mlt, float expl_mlt, bool needStun, bool critical, Vector3 direction, Vector3 impactPosition, float strength, RobotShieldDesc rsDecs) :
			base(dmg, hum_mlt, tur_mlt, expl_mlt, needStun, critical, rsDecs) {
			
			ImpactDirection = direction;
			ImpactPosition = impactPosition;
			PhysicalStrength = strength;
		}
	}
}
