/*
 * Holds the full setup for one character. This covers switches for which parts are active, an
 * optional animator controller, and init records for rigidbody, capsule, character, movement,
 * locomotion, navigation, audio and GUI attach point. Copy makes this instance match another,
 * replacing most init records with the objects returned by their DeepClone.
 */
using System;
using UnityEngine;

namespace fenlarix.rip
{
    [Serializable] 
	public sealed class CharacterConfigSettings
	{
        /// <summary>
        /// Every switch defaults to on except pairedAnim_active and use_characters_own_controller.
        /// </summary>
        public bool enabled = true;
        public bool renderer_active = true;
        public bool animator_active = true;
        public bool navMeshAgent_active = true;
        public bool navMeshObstacle_active = true;
        public bool characterMovement_active = true;
        public bool locomotionSimpleAgent_active = true;
        public bool collider_active = true;
        public bool mouthRiggerBlends_active = true;
        public bool facedDriver_active = true;
        public bool akGameObj_active = true;
        public bool soundEffects_active = true;
        public bool conversationFace_active = true;
        public bool lipSync_active = true;
        public bool guiAttachPoint_active = true;
        public bool pairedAnim_active = false;
        public bool cloth_active = true;
        public bool use_characters_own_controller = false;
        public RuntimeAnimatorController animatorController = null;

        /// <summary>
        /// The default rigidbody freezes Y position and X and Z rotation, so the body moves only on
        /// the horizontal plane and turns only about the vertical axis.
        /// </summary>
        public RigidbodyInitData rigidbodyInitData = new RigidbodyInitData(){ constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ };
        public CapsuleInitData capsuleInitData = new CapsuleInitData();
        public CharacterInitData characterInitData = new CharacterInitData();
        public CharacterMovementInitData characterMovementInitData = new CharacterMovementInitData();
        public LocomotionInitData locomotionInitData = new LocomotionInitData();
        public NavMeshAgentInitData navMeshAgentInitData = new NavMeshAgentInitData();
        public NavMeshObstacleInitData navMeshObstacleInitData = new NavMeshObstacleInitData();
        public AkGameObjInitData akInitData = new AkGameObjInitData();
        public GUIAttachPointInitData guiAttachPointInitData = new GUIAttachPointInitData();

        /// <summary>
        /// The animator controller reference is shared, not cloned. toCopy and each of its init
        /// records must be non-null.
        /// </summary>
        public void Copy(CharacterConfigSettings toCopy)
        {
            this.enabled                        = toCopy.enabled;
            this.renderer_active                = toCopy.renderer_active;
            this.animator_active                = toCopy.animator_active;
            this.animatorController             = toCopy.animatorController;
            this.navMeshAgent_active            = toCopy.navMeshAgent_active;
            this.navMeshObstacle_active         = toCopy.navMeshObstacle_active;
            this.characterMovement_active       = toCopy.characterMovement_active;
            this.locomotionSimpleAgent_active   = toCopy.locomotionSimpleAgent_active;
            this.collider_active                = toCopy.collider_active;
            this.mouthRiggerBlends_active       = toCopy.mouthRiggerBlends_active;
            this.facedDriver_active             = toCopy.facedDriver_active;
            this.akGameObj_active               = toCopy.akGameObj_active;
            this.soundEffects_active            = toCopy.soundEffects_active;
            this.conversationFace_active        = toCopy.conversationFace_active;
            this.lipSync_active                 = toCopy.lipSync_active;
            this.guiAttachPoint_active          = toCopy.guiAttachPoint_active;
            this.pairedAnim_active              = toCopy.pairedAnim_active;
            this.cloth_active                   = toCopy.cloth_active;
            this.use_characters_own_controller  = toCopy.use_characters_own_controller;


            this.rigidbodyInitData              = toCopy.rigidbodyInitData.DeepClone();
            this.capsuleInitData                = toCopy.capsuleInitData.DeepClone();
            // characterInitData is filled field by field instead of replaced, so any reference
            // already held to it stays the same object.
            this.characterInitData              .Copy(toCopy.characterInitData);
            this.characterMovementInitData      = toCopy.characterMovementInitData.DeepClone();
            this.locomotionInitData             = toCopy.locomotionInitData.DeepClone();
            this.navMeshAgentInitData           = toCopy.navMeshAgentInitData.DeepClone();
            this.navMeshObstacleInitData        = toCopy.navMeshObstacleInitData.DeepClone();
            this.akInitData                     = toCopy.akInitData.DeepClone();
            this.guiAttachPointInitData         = toCopy.guiAttachPointInitData.DeepClone();
        }
	}
}
