/*
 * Builds and registers a playable survivor from a clone of the lunar golem body prefab, all inside
 * the plugin's Awake. The clone is shrunk, given a smaller collision capsule, a borrowed camera
 * position, crosshair and spawn pod, one generated skin and new base stats, then added to the body
 * catalog and the survivor list. Its old skill slots are destroyed and replaced by four new
 * GenericSkill components, each bound to a fresh one-slot SkillFamily. Seven 16x16 icons are
 * painted from digit strings, six SkillDefs are built and registered, and the families are filled
 * last, with the primary and special families each growing to two variants.
 */
using System;
using BepInEx;
using BepInEx.Configuration;
using RoR2;
using RoR2.Skills;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;
using R2API.Utils;
using R2API;
using EntityStates;
using KinematicCharacterController;

namespace LunarChimera
{
	/// <summary>
	/// The submodule attributes ask R2API to load the survivor, loadout and prefab APIs this class
	/// calls; the network attribute makes every player in a lobby need this mod at the same
	/// version.
	/// </summary>
	[R2APISubmoduleDependency(nameof(SurvivorAPI))]
	[R2APISubmoduleDependency(nameof(LoadoutAPI))]
	[R2APISubmoduleDependency(nameof(PrefabAPI))]
	[BepInDependency("com.bepis.r2api", BepInDependency.DependencyFlags.HardDependency)]
	[BepInPlugin("com.Taldatia.LunarChimera", "Lunar Chimera Survivor", "0.0.7")]
	[NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.EveryoneNeedSameModVersion)]
	public class LunarChimera : BaseUnityPlugin
    {
		/// <summary>
		/// Cloned body prefab that all of Awake edits; the catalog lambda below captures it, so it
		/// must stay assigned after Awake returns.
		/// </summary>
		private GameObject myCharacter;
		/// <summary>
		/// The four damage entries are multipliers bound with a default of 1 (0.5 halves, 2
		/// doubles); they are public static so any code can read the current config value without
		/// holding the plugin instance.
		/// </summary>
		public static ConfigEntry<float> configPrimaryLDamage { get; set; }
		public static ConfigEntry<float> configPrimaryHDamage { get; set; }
		public static ConfigEntry<float> configSecondaryDamage { get; set; }
		/// <summary>
		/// Integer picks a debuff by the table in its config description; -1 is the default choice
		/// and 0 means none.
		/// </summary>
		public static ConfigEntry<int> configSecondaryDebuff { get; set; }
		public static ConfigEntry<float> configSpecialDamage { get; set; }
		public static ConfigEntry<int> configSpecialDebuff { get; set; }

		/// <summary>
		/// Runs once when BepInEx loads the plugin; every later step builds on the clone made at
		/// the start, so the order of the regions matters.
		/// </summary>
		public void Awake()
		{
			// Bind creates the entry in the "Lunar Chimera" section of the config file if absent,
			// otherwise returns the saved value.
			configPrimaryLDamage = Config.Bind<float>("Lunar Chimera", "Light Attack Damage Scale", 1.0f, "Default value is 1. 0.5 would be half damage, 2 would be double damage.");
			configPrimaryHDamage = Config.Bind<float>("Lunar Chimera", "Heavy Attack Damage Scale", 1.0f, "Default value is 1. 0.5 would be half damage, 2 would be double damage.");
			configSecondaryDamage = Config.Bind<float>("Lunar Chimera", "Secondary Attack Damage Scale", 1.0f, "Default value is 1. 0.5 would be half damage, 2 would be double damage.");
			configSecondaryDebuff = Config.Bind<int>("Lunar Chimera", "Secondary Attack Debuff Type", -1, "0=None, 1=Cripple, 2=Tar, 3=Reaver Nullify, 4=Rex Weaken, 5=Shock, 6=Expose, -1=Default");
			configSpecialDamage = Config.Bind<float>("Lunar Chimera", "Special Attack Damage Scale", 1.0f, "Default value is 1. 0.5 would be half damage, 2 would be double damage.");
			configSpecialDebuff = Config.Bind<int>("Lunar Chimera", "Special Attack Debuff Type", -1, "0=None, 1=Cripple, 2=Tar, 3=Reaver Nullify, 4=Rex Weaken, 5=Shock, 6=Expose, -1=Default");
			#region Visual
			// PrefabAPI.InstantiateClone copies the stock body under a new name, so edits below
			// change the copy and not the game's own golem.
			myCharacter = PrefabAPI.InstantiateClone(Resources.Load<GameObject>("Prefabs/CharacterBodies/LunarGolemBody"), "Prefabs/Custom/PlayerChimeraBody");
			//Model
			GameObject model = myCharacter.GetComponent<ModelLocator>().modelBaseTransform.gameObject;
			// Scales the visible model to 65% of its size; the display clone below takes its own
			// scale, so this value does not carry into the menu model.
			model.transform.localScale = Vector3.one * 0.65f;
			// Translate works in the model's local space by default, so this lifts the model one
			// unit up its own axis to sit on the smaller capsule.
			model.transform.Translate(new Vector3(+0f, +1f, +0f));
			//Origin Transform
			myCharacter.GetComponent<CharacterBody>().aimOriginTransform.Translate(new Vector3(+0f, +1.5f, +0f));
			//Body Flags
			myCharacter.GetComponent<CharacterBody>().bodyFlags = CharacterBody.BodyFlags.SprintAnyDirection | CharacterBody.BodyFlags.ResistantToAOE;
			//Collision box
			foreach (KinematicCharacterMotor FPSMotor in myCharacter.GetComponentsInChildren<KinematicCharacterMotor>())
			{
				// Radius and height shrink to 40% of the stock values (a radius of 2 becomes 0.8)
				// and the capsule is offset 0.25 down; every motor found in children gets the same
				// change.
				FPSMotor.SetCapsuleDimensions(FPSMotor.Capsule.radius * 0.4f, FPSMotor.Capsule.height * 0.4f, -0.25f);
			}
			//Camera
			myCharacter.GetComponent<CameraTargetParams>().cameraParams.standardLocalCameraPos = Resources.Load<GameObject>("Prefabs/CharacterBodies/CrocoBody").GetComponent<CameraTargetParams>().cameraParams.standardLocalCameraPos;
			// The camera pivot is raised 2.5 units so the view clears the model after the aim
			// origin was moved up 1.5.
			myCharacter.GetComponent<CameraTargetParams>().cameraParams.pivotVerticalOffset = 2.5f;
			//Stunning
			myCharacter.GetComponent<SetStateOnHurt>().canBeHitStunned = false;
			//Set up display model
			GameObject display = PrefabAPI.InstantiateClone(myCharacter.GetComponent<ModelLocator>().modelBaseTransform.gameObject, "Prefabs/Custom/PlayerChimeraDisplay");
			// Overwrites the scale copied from the body model, so the display model shows at 0.4
			// rather than 0.65.
			display.transform.localScale = Vector3.one * 0.4f;
			// The display clone gets a NetworkIdentity component of its own added here.
			display.AddComponent<NetworkIdentity>();
			//Modelskin
			GameObject modelObject = myCharacter.GetComponentInChildren<ModelLocator>().modelTransform.gameObject;
			CharacterModel characterModel = modelObject.GetComponent<CharacterModel>();
			// Any existing skin controller is removed before a new one is added, so the model ends
			// up with a controller holding only the skin built below.
			if (modelObject.GetComponent<ModelSkinController>()) UnityEngine.Object.Destroy(modelObject.GetComponent<ModelSkinController>());
			ModelSkinController skinController = modelObject.AddComponent<ModelSkinController>();
			ChildLocator controllerChild = modelObject.GetComponent<ChildLocator>();
			SkinnedMeshRenderer mainRenderer = characterModel.GetFieldValue<SkinnedMeshRenderer>("mainSkinnedMeshRenderer");
			// The skin reuses the model's base renderer infos and replaces no meshes, ghosts or
			// minion skins, so it shows the cloned model as it is; the four colours only paint the
			// skin's icon.
			SkinDef skinDefault = LoadoutAPI.CreateNewSkinDef(new LoadoutAPI.SkinDefInfo {
				BaseSkins = Array.Empty<SkinDef>(),
				GameObjectActivations = Array.Empty<SkinDef.GameObjectActivation>(),
				Icon = LoadoutAPI.CreateSkinIcon(new Color(0.55f, 0.7f, 0.8f), new Color(0.9f, 0.95f, 0.96f), new Color(0.0f, 0.85f, 0.975f), new Color(0.3f, 0.4f, 0.45f)),
				MeshReplacements = new SkinDef.MeshReplacement[0],
				ProjectileGhostReplacements = new SkinDef.ProjectileGhostReplacement[0],
				MinionSkinReplacements = new SkinDef.MinionSkinReplacement[0],
				Name = "skinChimeraDefault",
				NameToken = "skinChimeraDefault",
				RendererInfos = characterModel.baseRendererInfos,
				RootObject = modelObject,
                UnlockableName = ""
			});
			// The controller's skin list holds exactly this one skin.
			skinController.skins = new SkinDef[] {skinDefault};
			#endregion
			#region Skills
			//Remove GenericSkills (clear the Slots!)
			foreach (GenericSkill skill in myCharacter.GetComponentsInChildren<GenericSkill>())
			{
				// DestroyImmediate removes the components at once rather than at frame end, so the
				// slots recreated below are the only GenericSkills on the body.
				GameObject.DestroyImmediate(skill);
			}
			//Recreate generic skills
			SkillLocator skillLocator = myCharacter.GetComponent<SkillLocator>();
			// Reflection resets the locator's private skill list to empty so it does not keep
			// pointing at the destroyed components.
			skillLocator.SetFieldValue("allSkills", new GenericSkill[0]);
			
			// Each of the four slots follows the same steps: add a GenericSkill, make a family
			// with one empty variant, register the family, and inject it into the private
			// _skillFamily field. The families are only filled at the end of Awake; this works
			// because the skill keeps a reference to the same family object.
			skillLocator.primary = myCharacter.AddComponent<GenericSkill>();
			SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
			skillFamily.variants = new SkillFamily.Variant[1];
			// Registering the family with LoadoutAPI here lets it be picked up by the loadout
			// system even though its variant is still empty.
			LoadoutAPI.AddSkillFamily(skillFamily);
			// _skillFamily is written by reflection because it is not set through a public member
			// here; the same pattern repeats for secondary, utility and special.
			skillLocator.primary.SetFieldValue("_skillFamily", skillFamily);

			skillLocator.secondary = myCharacter.AddComponent<GenericSkill>();
			SkillFamily skillFamily2 = ScriptableObject.CreateInstance<SkillFamily>();
			skillFamily2.variants = new SkillFamily.Variant[1];
			LoadoutAPI.AddSkillFamily(skillFamily2);
			skillLocator.secondary.SetFieldValue("_skillFamily", skillFamily2);

			skillLocator.utility = myCharacter.AddComponent<GenericSkill>();
			SkillFamily skillFamily3 = ScriptableObject.CreateInstance<SkillFamily>();
			skillFamily3.variants = new SkillFamily.Variant[1];
			LoadoutAPI.AddSkillFamily(skillFamily3);
			skillLocator.utility.SetFieldValue("_skillFamily", skillFamily3);

			skillLocator.special = myCharacter.AddComponent<GenericSkill>();
			SkillFamily skillFamily4 = ScriptableObject.CreateInstance<SkillFamily>();
			skillFamily4.variants = new SkillFamily.Variant[1];
			LoadoutAPI.AddSkillFamily(skillFamily4);
			skillLocator.special.SetFieldValue("_skillFamily", skillFamily4);
			#endregion
			#region Visual Part 2, the conflict between Lunar and Chimera
			// The handler runs when the body catalog gathers extra entries, adding the clone so
			// the game can look it up and spawn it.
			BodyCatalog.getAdditionalEntries += list => { list.Add(myCharacter); }; //Register body to BodyCatalog
			#endregion
			#region Stat Overhaul
			//Tweak Character Body as per design doc
			CharacterBody cbCharacter = myCharacter.GetComponent<CharacterBody>();
			//Damage: 12 base
			cbCharacter.baseDamage = 12f;
			// Per-level gains are derived from the base values: 12 * 0.2 gives 2.4 extra damage
			// per level.
			cbCharacter.levelDamage = cbCharacter.baseDamage * 0.2f;
			//Critical Multiplier: 200%
			cbCharacter.baseCrit = 1f;
			// Base crit of 1 is a 1% chance; with a level gain of 0 it never grows with level.
			cbCharacter.levelCrit = 0f;
			//Max Health: 200 base
			cbCharacter.baseMaxHealth = 200f;
			// 200 * 0.3 gives 60 extra max health per level, so level 2 has 260.
			cbCharacter.levelMaxHealth = cbCharacter.baseMaxHealth * 0.3f;
			//Armour / Damage Resistance: 16
			cbCharacter.baseArmor = 16f;
			// Armour stays fixed at 16 at every level.
			cbCharacter.levelArmor = 0f;
			//Regen Rate: 1
			cbCharacter.baseRegen = 1f;
			// Regen grows by 1 * 0.2 = 0.2 per level.
			cbCharacter.levelRegen = cbCharacter.baseRegen * 0.2f;
			//Move Speed: 9
			cbCharacter.baseMoveSpeed = 9f;						
			// Move speed stays 9 at every level.
			cbCharacter.levelMoveSpeed = 0;
			cbCharacter.baseAttackSpeed = 1f;
			// Sprinting multiplies move speed by 1.45, so a base 9 becomes about 13 while
			// sprinting.
			cbCharacter.sprintingSpeedMultiplier = 1.45f;       // 45%
			//Name
			cbCharacter.name = "Lunar Golem Survivor";
			//Crosshair Tweaking
			cbCharacter.crosshairPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/LoaderBody").GetComponent<CharacterBody>().crosshairPrefab;
			// The crosshair prefab is taken from the loader body, and its hook range is set to 0
			// on that same loaded prefab object.
			cbCharacter.crosshairPrefab.GetComponent<RoR2.UI.LoaderHookCrosshairController>().range = 0.0f;
			//Pod
			cbCharacter.preferredPodPrefab = Resources.Load<GameObject>("Prefabs/CharacterBodies/ToolbotBody").GetComponent<CharacterBody>().preferredPodPrefab;
			#endregion
			#region Survivor
			// Links the body prefab and the display model into one survivor entry; the description
			// string is shown in the character select screen.
			SurvivorDef chimeraSurvivorDef = new SurvivorDef
			{
				bodyPrefab = myCharacter,
				descriptionToken = "Lunar Chimera is a loyal stone crab. <style=cSub>\r\n\r\n < ! > Tips.\r\n\r\n < ! > Will.\r\n\r\n < ! > Go.\r\n\r\n < ! > Here." + System.Environment.NewLine,
				displayPrefab = display,
				primaryColor = new Color(0.55f, 0.7f, 0.8f),
				name = "Lunar Chimera",
				unlockableName = ""
            };
            // Registers the survivor so it appears in character selection.
            SurvivorAPI.AddSurvivor(chimeraSurvivorDef); //Register Survivor
			#endregion
			#region Unlockables
#pragma warning disable 618
			// Eight colours indexed 0 to 7; each digit in the placement strings below selects one
			// of them for a single pixel.
			Color[] colorPalette = new Color[8]
			{
				new Color(0f,0f,0f),
				new Color(0.2f, 0.3f, 0.75f),
				new Color(0.3f, 0.4f, 0.9f),
				new Color(0.0f, 0.6f, 0.7f),
				new Color(0.45f, 0.7f, 0.8f),
				new Color(0.7f, 0.85f, 0.92f),
				new Color(1f, 1f, 1f),
				new Color(0.25f, 0.3f, 0.4f)
			};
			// Each placement string has 256 digits, one per pixel of a 16x16 icon, read in row
			// order by the loop below.
			string pixelPlacement1 = "7711177777777777217131711144477715271311444444771257713313345547177777111135654711177777771555774172777177777777417721772777777741171527721777774417725771527777444177177725777755541772777777776665417721777777666651771527717766665177725777276666517777777772";
			string pixelPlacement2 = "1020220177777777102027201777777700200271011777770071017710011777007100277100011710020017771000011001100117711004100020000177715610401100005377741464010004644377566654134566665474640045666654307742003134464004777104547735735577735555537777747777745477777777";
			string pixelPlacement3 = "7777777777777777777777555566777777744444465566777443344556555567733445556455555774455444654555577544444465555557444334456555555733344456555555573444555655555577445544465555557733334555555455773345545555554477444444455555457733333334445557773333344553377777";
			string pixelPlacement4 = "1112232262210000011123522656107700052245246513770050122644644137006031364556543710065334555555471077773465566551417775745566665163177754556666514443777745566517655437733455537756554777713317775665517777777777666653777777777766665377777777775665317777777777";
			string pixelPlacement5 = "7777777777777777777755666277777777755772566777777755577772562777757527777725627727775577777755277777652725777557777577775657725277277775655777557777725675277725777725772257777577725772577527257725772577525555725777777777255777775777777775777775777777775777";
			string pixelPlacement6 = "7777777777333377711777773355543710017773550445437110112544506453777110004650045377710000044005377710235444400377177103444455027701771444453002770020344533002777120344332001777710043320211777771003720172777777403710012017777733110001710177773100011710017777";
			string pixelPlacement7 = "0072700070007270072320007000727066642070756072276666557056667366666555702567236666655070270726666665502727072666665257373277366666225767327736666656223732274665656663424227466555666642432766656556666343276665665566666422665566655666662666556644556666266655";
			#region texture generation
			// Seven small RGBA32 textures with no mipmaps, one per icon, written pixel by pixel
			// below.
			Texture2D myTexture1 = new Texture2D(16, 16, TextureFormat.RGBA32, false);
			Texture2D myTexture2 = new Texture2D(16, 16, TextureFormat.RGBA32, false);
			Texture2D myTexture3 = new Texture2D(16, 16, TextureFormat.RGBA32, false);
			Texture2D myTexture4 = new Texture2D(16, 16, TextureFormat.RGBA32, false);
			Texture2D myTexture5 = new Texture2D(16, 16, TextureFormat.RGBA32, false);
			Texture2D myTexture6 = new Texture2D(16, 16, TextureFormat.RGBA32, false);
			Texture2D myTexture7 = new Texture2D(16, 16, TextureFormat.RGBA32, false);

            // Point filtering keeps each pixel a hard-edged square when the 16x16 icon is scaled
            // up in the UI.
            myTexture1.filterMode = FilterMode.Point;
            myTexture2.filterMode = FilterMode.Point;
            myTexture3.filterMode = FilterMode.Point;
            myTexture4.filterMode = FilterMode.Point;
            myTexture5.filterMode = FilterMode.Point;
            myTexture6.filterMode = FilterMode.Point;
            myTexture7.filterMode = FilterMode.Point;

            // Clamp stops edge pixels from wrapping around to the opposite side when sampled.
            myTexture1.wrapMode = TextureWrapMode.Clamp;
            myTexture2.wrapMode = TextureWrapMode.Clamp;
            myTexture3.wrapMode = TextureWrapMode.Clamp;
            myTexture4.wrapMode = TextureWrapMode.Clamp;
            myTexture5.wrapMode = TextureWrapMode.Clamp;
            myTexture6.wrapMode = TextureWrapMode.Clamp;
            myTexture7.wrapMode = TextureWrapMode.Clamp;
            // myPixel walks the strings in parallel with the loops, so it always equals myY * 16 +
            // myX; at x = 3, y = 2 it reads digit 35.
            int myX = 0;
			int myY = 0;
			int myPixel = 0;
			// The outer loop runs rows 0 to 15 and the inner loop columns 0 to 15; since Unity
			// puts texture row 0 at the bottom, the first 16 digits fill the bottom row.
			while (myY < 16)
			{
				myX = 0;
				while (myX < 16)
				{
					// Substring takes one character and int.Parse turns it into a palette index; a
					// digit above 7 would overrun the eight-entry palette and a non-digit would
					// make Parse throw.
					myTexture1.SetPixel(myX, myY, colorPalette[int.Parse(pixelPlacement1.Substring(myPixel, 1))]);
					myTexture2.SetPixel(myX, myY, colorPalette[int.Parse(pixelPlacement2.Substring(myPixel, 1))]);
					myTexture3.SetPixel(myX, myY, colorPalette[int.Parse(pixelPlacement3.Substring(myPixel, 1))]);
					myTexture4.SetPixel(myX, myY, colorPalette[int.Parse(pixelPlacement4.Substring(myPixel, 1))]);
					myTexture5.SetPixel(myX, myY, colorPalette[int.Parse(pixelPlacement5.Substring(myPixel, 1))]);
					myTexture6.SetPixel(myX, myY, colorPalette[int.Parse(pixelPlacement6.Substring(myPixel, 1))]);
					myTexture7.SetPixel(myX, myY, colorPalette[int.Parse(pixelPlacement7.Substring(myPixel, 1))]);
					// Advances the shared string index once per pixel, so all seven textures read
					// the same position in their strings.
					myPixel += 1;
					myX += 1;
				}
				myY += 1;
			}
			// Apply uploads the pixels set above to the GPU; without it the icons would not show
			// the painted pixels.
			myTexture1.Apply();
			myTexture2.Apply();
			myTexture3.Apply();
			myTexture4.Apply();
			myTexture5.Apply();
			myTexture6.Apply();
			myTexture7.Apply();
			#endregion

			// Each sprite is made from its whole texture at 16 pixels per unit; the rect starts at
			// y = 16 with a height of -16.
			Sprite iconSprite1 = Sprite.Create(myTexture1, new Rect(0f, 16f, 16f, -16f), new Vector2(8.0f, 8.0f), 16.0f);
			Sprite iconSprite2 = Sprite.Create(myTexture2, new Rect(0f, 16f, 16f, -16f), new Vector2(8.0f, 8.0f), 16.0f);
			Sprite iconSprite3 = Sprite.Create(myTexture3, new Rect(0f, 16f, 16f, -16f), new Vector2(8.0f, 8.0f), 16.0f);
			Sprite iconSprite4 = Sprite.Create(myTexture4, new Rect(0f, 16f, 16f, -16f), new Vector2(8.0f, 8.0f), 16.0f);
			Sprite iconSprite5 = Sprite.Create(myTexture5, new Rect(0f, 16f, 16f, -16f), new Vector2(8.0f, 8.0f), 16.0f);
			Sprite iconSprite6 = Sprite.Create(myTexture6, new Rect(0f, 16f, 16f, -16f), new Vector2(8.0f, 8.0f), 16.0f);
			Sprite iconSprite7 = Sprite.Create(myTexture7, new Rect(0f, 16f, 16f, -16f), new Vector2(8.0f, 8.0f), 16.0f);
			#endregion
			#region Primary
			// Every skill follows the same pattern: register the entity state type with
			// LoadoutAPI, create a SkillDef whose activation state is that type on the "Weapon"
			// state machine, then set stock, cooldown and text.
			LoadoutAPI.AddSkill(typeof(LunarSprintPrimary));
			SkillDef lunarPrimarySprint = ScriptableObject.CreateInstance<SkillDef>();
			lunarPrimarySprint.activationState = new SerializableEntityStateType(typeof(LunarSprintPrimary));
			lunarPrimarySprint.activationStateMachineName = "Weapon";
			// With one stock, a one second recharge started when the skill ends, and
			// stockToConsume at 0, firing never spends the stock, so the primary can be held and
			// repeated.
			lunarPrimarySprint.baseMaxStock = 1;
			lunarPrimarySprint.baseRechargeInterval = 1f;
			lunarPrimarySprint.beginSkillCooldownOnSkillEnd = true;
			lunarPrimarySprint.canceledFromSprinting = false;
			lunarPrimarySprint.fullRestockOnAssign = true;
			lunarPrimarySprint.interruptPriority = InterruptPriority.Skill;
			lunarPrimarySprint.isBullets = true;
			lunarPrimarySprint.isCombatSkill = true;
			lunarPrimarySprint.mustKeyPress = false;
			lunarPrimarySprint.noSprint = false;
			lunarPrimarySprint.rechargeStock = 1;
			lunarPrimarySprint.requiredStock = 1;
			lunarPrimarySprint.shootDelay = 0f;
			lunarPrimarySprint.stockToConsume = 0;

			// Description tokens are given as literal display text with style tags rather than as
			// keys to a language table.
			lunarPrimarySprint.skillDescriptionToken = "Default: Fire swaying soul rockets for <style=cIsDamage>4x250% damage</style> and have <style=cIsUtility>high knockback</style>.\r\nSprinting: Fire a barrage of 12 tracking shards that deal <style=cIsDamage>12x75% damage</style>.";
			lunarPrimarySprint.skillName = "LUNAR_SPRINT_PRIMARY";
			lunarPrimarySprint.skillNameToken = "Lunar Artillery (Mobile)";
			lunarPrimarySprint.icon = iconSprite1;
			#endregion
			#region Primary Alt
			LoadoutAPI.AddSkill(typeof(LunarChargePrimary));
			SkillDef lunarChargePrimary = ScriptableObject.CreateInstance<SkillDef>();
			lunarChargePrimary.activationState = new SerializableEntityStateType(typeof(LunarChargePrimary));
			lunarChargePrimary.activationStateMachineName = "Weapon";
			lunarChargePrimary.baseMaxStock = 1;
			lunarChargePrimary.baseRechargeInterval = 1f;
			lunarChargePrimary.beginSkillCooldownOnSkillEnd = true;
			lunarChargePrimary.canceledFromSprinting = false;
			lunarChargePrimary.fullRestockOnAssign = true;
			lunarChargePrimary.interruptPriority = InterruptPriority.Skill;
			lunarChargePrimary.isBullets = true;
			lunarChargePrimary.isCombatSkill = true;
			lunarChargePrimary.mustKeyPress = false;
			lunarChargePrimary.noSprint = false;
			lunarChargePrimary.rechargeStock = 1;
			lunarChargePrimary.requiredStock = 1;
			lunarChargePrimary.shootDelay = 0f;
			lunarChargePrimary.stockToConsume = 0;

			lunarChargePrimary.skillDescriptionToken = "Charged: Fire swaying soul rockets for <style=cIsDamage>4x250% damage</style> and have <style=cIsUtility>high knockback</style>.\r\nUncharged: Fire a barrage of 12 tracking shards that deal <style=cIsDamage>12x75% damage</style>.";
			lunarChargePrimary.skillName = "LUNAR_CHARGE_PRIMARY";
			lunarChargePrimary.skillNameToken = "Lunar Artillery (Charge)";
			lunarChargePrimary.icon = iconSprite1;
			#endregion
			#region Secondary (Aerial)
			LoadoutAPI.AddSkill(typeof(LunarSecondary));
			SkillDef lunarSecondary = ScriptableObject.CreateInstance<SkillDef>();
			lunarSecondary.activationState = new SerializableEntityStateType(typeof(LunarSecondary));
			lunarSecondary.activationStateMachineName = "Weapon";
			lunarSecondary.baseMaxStock = 1;
			// One charge, spent on use, and an 8 second cooldown that starts only after the skill
			// state ends.
			lunarSecondary.baseRechargeInterval = 8f;
			lunarSecondary.beginSkillCooldownOnSkillEnd = true;
			lunarSecondary.canceledFromSprinting = false;
			lunarSecondary.fullRestockOnAssign = true;
			// PrioritySkill is above the Skill priority set on the primaries, which affects which
			// running states this skill may interrupt.
			lunarSecondary.interruptPriority = InterruptPriority.PrioritySkill;
			lunarSecondary.isBullets = false;
			lunarSecondary.isCombatSkill = true;
			lunarSecondary.mustKeyPress = false;
			lunarSecondary.noSprint = false;
			lunarSecondary.rechargeStock = 1;
			lunarSecondary.requiredStock = 1;
			lunarSecondary.shootDelay = 1f;
			lunarSecondary.stockToConsume = 1;

			lunarSecondary.skillDescriptionToken = "Leap into the air, and upon landing, crush any vermin beneath you for <style=cIsDamage>1200% damage</style>. <style=cIsUtility>Stuns</style> those who are hit by the impact.";
			lunarSecondary.skillName = "LUNAR_SECONDARY";
			lunarSecondary.skillNameToken = "Impact";
			lunarSecondary.icon = iconSprite3;
			#endregion
			#region Utility
			LoadoutAPI.AddSkill(typeof(LunarUtility));
			SkillDef lunarUtility = ScriptableObject.CreateInstance<SkillDef>();
			lunarUtility.activationState = new SerializableEntityStateType(typeof(LunarUtility));
			lunarUtility.activationStateMachineName = "Weapon";
			// Two stocks that recharge one at a time every 2.5 seconds allow two dashes back to
			// back; mustKeyPress requires a fresh press for each one.
			lunarUtility.baseMaxStock = 2;
			lunarUtility.baseRechargeInterval = 2.5f;
			lunarUtility.beginSkillCooldownOnSkillEnd = true;
			lunarUtility.canceledFromSprinting = false;
			lunarUtility.fullRestockOnAssign = true;
			lunarUtility.interruptPriority = InterruptPriority.PrioritySkill;
			lunarUtility.isBullets = false;
			lunarUtility.isCombatSkill = false;
			lunarUtility.mustKeyPress = true;
			lunarUtility.noSprint = false;
			lunarUtility.rechargeStock = 1;
			lunarUtility.requiredStock = 1;
			lunarUtility.shootDelay = 0.1f;
			lunarUtility.stockToConsume = 1;
			lunarUtility.skillDescriptionToken = "Take advantage of your light frame and <style=cIsUtility>dash</style> in <style=cIsUtility>any direction</style>.";
			lunarUtility.skillName = "LUNAR_UTILITY";
			lunarUtility.skillNameToken = "Agility";
			lunarUtility.icon = iconSprite5;
			#endregion
			#region Special
			LoadoutAPI.AddSkill(typeof(LunarSpecial));
			SkillDef lunarSpecial = ScriptableObject.CreateInstance<SkillDef>();
			lunarSpecial.activationState = new SerializableEntityStateType(typeof(LunarSpecial));
			lunarSpecial.activationStateMachineName = "Weapon";
			lunarSpecial.baseMaxStock = 1;
			lunarSpecial.baseRechargeInterval = 12f;
			lunarSpecial.beginSkillCooldownOnSkillEnd = true;
			lunarSpecial.canceledFromSprinting = false;
			lunarSpecial.fullRestockOnAssign = true;
			lunarSpecial.interruptPriority = InterruptPriority.PrioritySkill;
			lunarSpecial.isBullets = false;
			lunarSpecial.isCombatSkill = true;
			lunarSpecial.mustKeyPress = false;
			// noSprint set to true makes using the special end sprinting.
			lunarSpecial.noSprint = true;
			lunarSpecial.rechargeStock = 1;
			lunarSpecial.requiredStock = 1;
			lunarSpecial.shootDelay = 1f;
			lunarSpecial.stockToConsume = 1;
			lunarSpecial.skillDescriptionToken = "Leap into the air, and upon landing, crush any vermin beneath you for <style=cIsDamage>2800% damage</style>. Sends out shockwaves that <style=cIsUtility>weaken</style> and <style=cIsUtility>stun</style> anything in it's path.";
			lunarSpecial.skillName = "LUNAR_SPECIAL";
			lunarSpecial.skillNameToken = "Crush";
			lunarSpecial.icon = iconSprite7;
			#endregion
			#region Special Alt
			LoadoutAPI.AddSkill(typeof(LunarAltSpecial));
			SkillDef lunarSpecialAlt = ScriptableObject.CreateInstance<SkillDef>();
			lunarSpecialAlt.activationState = new SerializableEntityStateType(typeof(LunarAltSpecial));
			lunarSpecialAlt.activationStateMachineName = "Weapon";
			lunarSpecialAlt.baseMaxStock = 1;
			// The alternate special has the longest cooldown here, 18 seconds, again counted from
			// the end of the skill.
			lunarSpecialAlt.baseRechargeInterval = 18f;
			lunarSpecialAlt.beginSkillCooldownOnSkillEnd = true;
			lunarSpecialAlt.canceledFromSprinting = false;
			lunarSpecialAlt.fullRestockOnAssign = true;
			lunarSpecialAlt.interruptPriority = InterruptPriority.PrioritySkill;
			lunarSpecialAlt.isBullets = false;
			lunarSpecialAlt.isCombatSkill = true;
			lunarSpecialAlt.mustKeyPress = false;
			lunarSpecialAlt.noSprint = true;
			lunarSpecialAlt.rechargeStock = 1;
			lunarSpecialAlt.requiredStock = 1;
			lunarSpecialAlt.shootDelay = 1f;
			lunarSpecialAlt.stockToConsume = 1;
			lunarSpecialAlt.skillDescriptionToken = "Hover in the air while charging 4 energy orbs that deal <style=cIsDamage>4x200% damage</style>. Creates a pillar of light upon impact that <style=cIsUtility>weakens</style> and <style=cIsUtility>slows</style>, each pillar dealing <style=cIsDamage>3x50% damage per second</style>.";
			lunarSpecialAlt.skillName = "LUNAR_SECONDARY";
			lunarSpecialAlt.skillNameToken = "Purifying Rain";
			lunarSpecialAlt.icon = iconSprite4;
			#endregion
			#region Final Steps, Loading Internals
			// Each SkillDef is registered with LoadoutAPI before being placed into a family below.
			LoadoutAPI.AddSkillDef(lunarPrimarySprint);
			LoadoutAPI.AddSkillDef(lunarChargePrimary);
			LoadoutAPI.AddSkillDef(lunarSecondary);
			LoadoutAPI.AddSkillDef(lunarUtility);
			LoadoutAPI.AddSkillDef(lunarSpecial);
			LoadoutAPI.AddSkillDef(lunarSpecialAlt);

			// These read back the same family objects injected by reflection earlier, so filling
			// them here changes what the skill slots use.
			SkillFamily PrimaryFamily = skillLocator.primary.skillFamily;
			SkillFamily SecondaryFamily = skillLocator.secondary.skillFamily;
			SkillFamily UtilityFamily = skillLocator.utility.skillFamily;
			SkillFamily SpecialFamily = skillLocator.special.skillFamily;
			
			// Index 0 of each family is filled here, so the charge primary and the alternate
			// special are listed first, ahead of the variants appended later.
			PrimaryFamily.variants[0] = new SkillFamily.Variant
			{
				skillDef = lunarChargePrimary,
				unlockableName = "",
				viewableNode = new ViewablesCatalog.Node(lunarChargePrimary.skillNameToken, false)
			};
			SecondaryFamily.variants[0] = new SkillFamily.Variant
			{
				skillDef = lunarSecondary,
				unlockableName = "",
				viewableNode = new ViewablesCatalog.Node(lunarSecondary.skillNameToken, false)
			};
			UtilityFamily.variants[0] = new SkillFamily.Variant
			{
				skillDef = lunarUtility,
				unlockableName = "",
				viewableNode = new ViewablesCatalog.Node(lunarUtility.skillNameToken, false)
			};
			// The special family gets the alternate special in its first slot; the other special
			// is appended after it below.
			SpecialFamily.variants[0] = new SkillFamily.Variant
			{
				skillDef = lunarSpecialAlt,
				unlockableName = "",
				viewableNode = new ViewablesCatalog.Node(lunarSpecialAlt.skillNameToken, false)
			};
			//Additional skills
			Array.Resize(ref PrimaryFamily.variants, PrimaryFamily.variants.Length + 1);
			// After the resize, Length - 1 is index 1, so the sprint primary becomes the family's
			// second variant.
			PrimaryFamily.variants[PrimaryFamily.variants.Length - 1] = new SkillFamily.Variant
			{
				skillDef = lunarPrimarySprint,
				unlockableName = "",
				viewableNode = new ViewablesCatalog.Node(lunarPrimarySprint.skillNameToken, false)
			};
			// Same grow-by-one step for the special family, turning it from one variant into two.
			Array.Resize(ref SpecialFamily.variants, SpecialFamily.variants.Length + 1);
			// The appended entry is the leap special, stored at index 1 after the alternate
			// special.
			SpecialFamily.variants[SpecialFamily.variants.Length - 1] = new SkillFamily.Variant
			{
				skillDef = lunarSpecial,
				unlockableName = "",
				viewableNode = new ViewablesCatalog.Node(lunarSpecial.skillNameToken, false)
			};
			#endregion
		}
	}
}
