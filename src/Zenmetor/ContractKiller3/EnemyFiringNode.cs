/*
 * Marks an enemy position with cover and firing options stored as bit masks, and derives from them
 * the covered and shooting poses it supports.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.AI.Humanoid;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class EnemyFiringNode : EnemyNode
	{
		public enum CoverTypesEnum
		{
			CoverCrouch = 1,
			CoverStandRight = 2,
			CoverStandLeft = 4,
		}
		
		public enum FiringTypesEnum
		{
			OpenSpaceStanding = 1,
			OpenSpaceCrouch = 2,
			CoverCrouchInPlace = 4,
			CoverCrouchStepOutLeft = 8,
			CoverCrouchStepOutRight = 16,
			CoverStandingStepOutRight = 32,
			CoverStandingStepOutLeft = 64
		}
		
		[SerializeField]
		private Int32 _coverTypes = 0;
		[SerializeField]
		private Int32 _firingTypes_reset = 1;

		public Int32 FiringTypes
		{
			get { return _firingTypes_reset; }
			set { _firingTypes_reset = value; }
		}

		public Int32 CoverTypes
		{
			get { return _coverTypes; }
			set { _coverTypes = value; }
		}

		private List<ShootingPoses> _shootingPosesSupported;
		public ShootingPoses[] ShootingPosesSupported
		{
			get
			{
				if(_shootingPosesSupported == null)
				{
					_shootingPosesSupported = new List<ShootingPoses>();
					foreach(ShootingPoses pose in Enum.GetValues(typeof(ShootingPoses)))
					{
						// A pose is supported when bit (1 << pose value) is set in FiringTypes;
						// with the default mask 1 only a pose of value 0 qualifies. The list is
						// built on the first read and reused, and each read returns a new array.
						var bit = (1 << (int)pose);
						if((bit & FiringTypes) > 0)
						{
							_shootingPosesSupported.Add(pose);
						}
					}
				}

				return _shootingPosesSupported.ToArray();
			}
		}

		private List<CoveredPoses> _coverPosesSupported;
		public CoveredPoses[] CoverPosesSupported
		{
			get
			{
				if(_coverPosesSupported == null)
				{
					_coverPosesSupported = new List<CoveredPoses>();
					foreach(CoveredPoses pose in Enum.GetValues(typeof(CoveredPoses)))
					{
						// Same test against CoverTypes, whose default of 0 yields no poses.
						var bit = (1 << (int)pose);
						if((bit & CoverTypes) > 0)
						{
							_coverPosesSupported.Add(pose);
						}
					}
				}

				return _coverPosesSupported.ToArray();
			}
		}
		
		/// <summary>
		/// Any set cover bit makes the node count as cover.
		/// </summary>
		public override bool isCover {
			get {				
				return (0 != CoverTypes);
			}
		}
	}
}
