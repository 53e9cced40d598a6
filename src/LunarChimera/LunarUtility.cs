/*
 * Performs a short dash along the move input, or along the facing direction when there is no
 * input. Root motion drives the dash and tapers with a cosine over its length. The authority ends
 * it after duration seconds, and OnExit carries the current taper value on as velocity.
 */
using UnityEngine;
using RoR2;
using KinematicCharacterController;
using EntityStates;
using EntityStates.BrotherMonster;
using R2API;

namespace LunarChimera
{
	public class LunarUtility : BaseState
	{
		private Vector3 slipVector = Vector3.zero;

        public float duration = 0.3f;

        public float speedCoefficient = 6.5f;

        private static GameObject myDash;

		public override void OnEnter()
		{
			base.OnEnter();
			base.characterBody.isSprinting = true;
			// Direction is fixed and normalized at entry, so input changes during the dash do not
			// steer it.
			this.slipVector = ((base.inputBank.moveVector == Vector3.zero) ? base.characterDirection.forward : base.inputBank.moveVector).normalized;
			EffectData effectData = new EffectData();
			effectData.rotation = Util.QuaternionSafeLookRotation(this.slipVector);
			effectData.origin = base.gameObject.GetComponent<CharacterBody>().corePosition;
			// Dash effect, cloned once at 0.3 scale and shared by every instance.
			if (!myDash)
			{
				myDash = PrefabAPI.InstantiateClone(BaseSlideState.slideEffectPrefab, "Prefabs/Custom/SmallBrotherDash");
				myDash.transform.localScale = Vector3.one * 0.3f;
			}
            EffectManager.SpawnEffect(myDash, effectData, false);
			base.PlayCrossfade("Body", "Run", 0.05f);
			Util.PlaySound(BaseSlideState.soundString, base.gameObject);
		}

		public override void FixedUpdate()
		{
			base.FixedUpdate();
			base.characterMotor.velocity = Vector3.zero;
			// Taper factor is cos(fixedAge / (1.3 * duration) * pi/2): 1 at the start and about
			// .35 at .3 s, so motion slows but never reaches zero within the dash.
			this.characterMotor.rootMotion = this.slipVector * (this.moveSpeedStat * this.speedCoefficient * Time.fixedDeltaTime) * Mathf.Cos(this.fixedAge / (this.duration * 1.3f) * 1.57079637f);
			if (base.isAuthority && base.fixedAge >= this.duration)
			{
				this.outer.SetNextStateToMain();
				return;
			}
		}

		public override void OnExit()
		{
			// Applies the same expression at the final fixedAge, so the dash continues as velocity
			// after the state ends.
			base.characterMotor.velocity = this.slipVector * (this.moveSpeedStat * this.speedCoefficient * Time.fixedDeltaTime) * Mathf.Cos(this.fixedAge / (this.duration * 1.3f) * 1.57079637f);
			base.OnExit();
		}

		public override InterruptPriority GetMinimumInterruptPriority()
		{
			return InterruptPriority.Stun;
		}
	}
}
