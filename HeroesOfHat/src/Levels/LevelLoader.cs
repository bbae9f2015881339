/*
 * Builds a playable level from an XML scene file. The scene's own embedded SceneData sets the
 * world bounds, the partition size and the three hat slots, and creates the WorldManager that the
 * entities are given. Each node then yields an entity chosen by the root name of its own embedded
 * data, and most of these are added to that manager, while ids and link lists go into two lookups
 * that live only for this call. Hero creation and link resolution both wait until every node is
 * read, because the hero spawns at the current checkpoint and a trigger may name a target that
 * appears later in the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using XNAnimation;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using HeroesOfHat;
using HeroesOfHat.Entity;
using HeroesOfHat.Entity.Misc;
using HeroesOfHat.Entity.Scenery;
using HeroesOfHat.Entity.Platforms;
using HeroesOfHat.Entity.Chests;
using HeroesOfHat.Entity.Characters;
using HeroesOfHat.Entity.Characters.Enemies;
using HeroesOfHat.Entity.Characters.Enemies.ScriptedEnemies;
using HeroesOfHat.Entity.Triggers;
using HeroesOfHat.Entity.Hats;
using HeroesOfHat.Scenes;
using HeroesOfHat.UI;
using static HeroesOfHat.Utility.HoHConstants;

namespace HeroesOfHat.Levels
{
    /// <summary>
    /// Holds only static members. Load is the entry point, and AddPlayers runs once near its end to
    /// place the hero.
    /// </summary>
    public class LevelLoader
    {
        
        /// <summary>
        /// Returns false as soon as a node lacks its position, scale or rotation element, and true
        /// after the hero is added and all links are made. Malformed numbers, missing required
        /// tags, unknown link names and duplicate ids throw instead of returning false. Entities
        /// added before a failure stay in the WorldManager.
        /// </summary>
        public static bool Load(string filename, GamePlayScene level)
        {
            // The filename is handed straight to XDocument.Load, so a missing file or badly formed
            // XML throws here before anything in the level changes.
            XDocument doc = XDocument.Load(filename);
            // First throws if the file has no top-level scene element.
            var scene = doc.Elements("scene").First();
            // Each slot stays "NoHat" unless the scene data or the override sets it. AddPlayers
            // skips every slot that holds "NoHat".
            string[] hats = { "NoHat", "NoHat", "NoHat" };
            // Element returns only the first child with this name, so any further userData
            // elements directly under scene are ignored.
            var userData = scene.Element("userData");
            // Without scene-level userData, the WorldManager is not created here. Every later use
            // of level.WorldManager then depends on a manager that already exists on the level.
            if (userData != null)
            {
                // The scene data is expected as a CDATA block in the first child node. Any other
                // first node makes objCData null, and reading Value then throws.
                var objCData = userData.FirstNode as XCData;
                // The CDATA text is parsed as a second, independent XML document. Text that is not
                // well formed throws XmlException, and the load stops before the WorldManager is
                // replaced.
                var objDoc = XDocument.Parse(objCData.Value);
                // Root is the single top-level element of the embedded text, and its name alone
                // decides whether any world settings are applied.
                var root = objDoc.Root;
                // Bounds, hats and scale are read only when the embedded root is named SceneData.
                // Otherwise the WorldManager is left as it was.
                if (root.Name == "SceneData")
                {
                    // Default values
                    float Scale = 100;
                    // A missing Min or Max tag leaves that corner at the origin, so a missing Min
                    // with a Max of 10,5,3 gives a box from 0,0,0 to 10,5,3.
                    Vector3 min = Vector3.Zero, max = Vector3.Zero;
                    
                    // Set Min dimensions
                    var minTag = root.Element("Min");
                    // When present, Min sets the lower corner of the BoundingBox given to the
                    // WorldManager. Together with Max it fixes the space the manager partitions.
                    if (minTag != null)
                    {
                        // Value joins all text inside the tag, so stray whitespace around the
                        // numbers is still passed to the conversion below.
                        string minStr = minTag.Value;
                        // The value must hold at least three comma-separated numbers, for example
                        // "-50,0,-20". Fewer values throw IndexOutOfRangeException, and any values
                        // past the third are ignored.
                        string[] coords = minStr.Split(',');
                        // Invariant culture means the decimal separator is always a period,
                        // whatever the machine locale is.
                        min.X = Convert.ToSingle(coords[0], System.Globalization.CultureInfo.InvariantCulture);
                        // Each part is converted on its own. A part that is not a number, such as
                        // "a" in "1,a,3", throws FormatException.
                        min.Y = Convert.ToSingle(coords[1], System.Globalization.CultureInfo.InvariantCulture);
                        min.Z = Convert.ToSingle(coords[2], System.Globalization.CultureInfo.InvariantCulture);
                    }
                    // Set Max dimensions
                    var maxTag = root.Element("Max");
                    // Max uses the same three-number format as Min, for example "100,40,60" for
                    // the upper corner.
                    if (maxTag != null)
                    {
                        string maxStr = maxTag.Value;
                        // Split on a plain comma keeps any spaces inside each part. Whether a part
                        // such as " 40" converts depends on the number parsing, not on this split.
                        string[] coords = maxStr.Split(',');
                        max.X = Convert.ToSingle(coords[0], System.Globalization.CultureInfo.InvariantCulture);
                        max.Y = Convert.ToSingle(coords[1], System.Globalization.CultureInfo.InvariantCulture);
                        max.Z = Convert.ToSingle(coords[2], System.Globalization.CultureInfo.InvariantCulture);
                    }
                    
                	// When GameConstants.H4X0RZ is set, this fixed set of three hats is used and
                	// the level's HatOne to HatThree tags are ignored.
                	if (GameConstants.H4X0RZ)
						{
							// These three class names also serve as model names under Models/ in
							// AddPlayers, so each must have both a hat class and a model.
							hats[0] = "ArcherHat";
							hats[1] = "JesterHat";
							hats[2] = "DragonHat";
						}
						else
							{
								// Set hat types
								var hat1 = root.Element("HatOne");
								// Each of HatOne to HatThree fills its slot independently. With
								// only HatOne set to "ArcherHat", the slots become "ArcherHat",
								// "NoHat" and "NoHat", and only slot 0 gets a hat.
								if (hat1 != null)
								{
									// The text is used as is, with no trimming. It later becomes
									// both the hat class name and the model path, so spacing
									// inside the tag becomes part of both names.
									hats[0] = hat1.Value;
								}
								var hat2 = root.Element("HatTwo");
								if (hat2 != null)
								{
									hats[1] = hat2.Value;
								}
								var hat3 = root.Element("HatThree");
								if (hat3 != null)
								{
									hats[2] = hat3.Value;
								}
							}     
                    
                    // Set scale
                    var scaleTag = root.Element("DivDimension");
                    // DivDimension replaces the default of 100 that is passed to the WorldManager
                    // as its partition size. For example, a tag holding "25" passes 25 instead.
                    if (scaleTag != null)
                    {
                        // Like the corners, this is read with the invariant culture, so "12.5"
                        // means twelve and a half on every machine.
                        Scale = Convert.ToSingle(scaleTag.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }

                    // Create the new WorldPartitioning Manager
                    level.WorldManager = new WorldManager(level, new BoundingBox(min, max), Scale);
                }
            }
            
            // Create LUT to save target items so that they can be linked
            Dictionary<string, ITriggerTarget> dictionary = new Dictionary<string, ITriggerTarget>();
            // Create permanent dictionary for triggers to remember their targets
            Dictionary<Trigger, string[]> toLink = new Dictionary<Trigger, string[]>();
            // Iterate objects
            foreach (XElement meshnode in scene.Descendants("nodes"))
            {
                // These are reset for every node, so a transform never carries over from the
                // previous node.
                Vector3 position = Vector3.Zero, scale = Vector3.One;
                // This starting value is replaced below for each node. Because every transform
                // element is required, no entity is ever built from these defaults.
                Quaternion rotation = Quaternion.Identity;
                // Descendants finds nested node elements at any depth, and each one is handled as
                // its own entity with its own transform taken from its own elements.
                foreach (XElement entitynode in meshnode.Descendants("node"))
                {
                    // Every node must supply all three transform elements, or the method returns
                    // false. These reset values therefore never reach an entity and only keep the
                    // variables assigned.
                    position = Vector3.Zero;
                    scale = Vector3.One;
                    rotation = Quaternion.Identity;

                    // Retrieve the transformation (3d) data
                    XElement xml_p = entitynode.Element("position");
                    // Position needs the x, y and z attributes. A missing attribute makes
                    // Attribute return null, and reading Value then throws NullReferenceException
                    // instead of returning false.
                    if (xml_p != null)
                    {
                        // The attribute text is converted with the invariant culture, so a value
                        // such as "3.5" is read the same way under every locale.
                        position.X = Convert.ToSingle(xml_p.Attribute("x").Value, System.Globalization.CultureInfo.InvariantCulture);
                        position.Y = Convert.ToSingle(xml_p.Attribute("y").Value, System.Globalization.CultureInfo.InvariantCulture);
                        position.Z = Convert.ToSingle(xml_p.Attribute("z").Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else return false;
                    // Scale needs x, y and z attributes as well. For example, 2, 1 and 2 double
                    // the width and depth and keep the height.
                    XElement xml_s = entitynode.Element("scale");
                    if (xml_s != null)
                    {
                        // These three components are passed on to each entity constructor together
                        // with the position and rotation.
                        scale.X = Convert.ToSingle(xml_s.Attribute("x").Value, System.Globalization.CultureInfo.InvariantCulture);
                        scale.Y = Convert.ToSingle(xml_s.Attribute("y").Value, System.Globalization.CultureInfo.InvariantCulture);
                        scale.Z = Convert.ToSingle(xml_s.Attribute("z").Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else return false;
                    // The rotation is read as raw quaternion components qx, qy, qz and qw with no
                    // normalising. The identity rotation is 0, 0, 0 and 1.
                    XElement xml_r = entitynode.Element("rotation");
                    if (xml_r != null)
                    {
                        // The components go straight into the quaternion fields, so the file must
                        // hold a unit quaternion for the rotation to be a pure rotation.
                        rotation.X = Convert.ToSingle(xml_r.Attribute("qx").Value, System.Globalization.CultureInfo.InvariantCulture);
                        rotation.Y = Convert.ToSingle(xml_r.Attribute("qy").Value, System.Globalization.CultureInfo.InvariantCulture);
                        rotation.Z = Convert.ToSingle(xml_r.Attribute("qz").Value, System.Globalization.CultureInfo.InvariantCulture);
                        rotation.W = Convert.ToSingle(xml_r.Attribute("qw").Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else return false;

                    // Retrieve custom data
                    var entity = entitynode.Element("entity");
                    // A node with no entity element has its transform checked and then produces
                    // nothing. A missing transform still makes the load return false.
                    if (entity != null)
                    {
                        // The id is the lookup key that trigger link lists refer to. It is
                        // recorded only for the kinds that add themselves to the dictionary below.
                        var idNode = entity.Attribute("id");
                        // An entity without an id can still be built. It just can never be a
                        // trigger target.
                        string id = (idNode != null) ? idNode.Value : null;
                        // An entity without userData is skipped silently, even when it has an id,
                        // so its id can never be linked.
                        var userData2 = entity.Element("userData");
                        // From here on, every entity kind is chosen and configured only from the
                        // embedded document, not from the outer node.
                        if (userData2 != null)
                        {
                            // This uses the same CDATA form as the scene-level userData. A
                            // different first child makes objCData null, and the Parse call below
                            // then throws.
                            var objCData = userData2.FirstNode as XCData;
                            // The entity's settings come from a second XML document embedded as
                            // CDATA, and its root element name selects the entity kind.
                            var objDoc = XDocument.Parse(objCData.Value);
                            // FBXName must be present in every entity's data, because the model
                            // load just below reads it before the kind is known.
                            var root = objDoc.Root;
                            // The model named by FBXName is loaded for every entity kind,
                            // including the kinds that go on to use a different or fixed model.
                            Model model = level.Content.Load<Model>("Models/" + root.Element("FBXName").Value);

                            // The platform cases only assign this variable. Shared settings are
                            // applied after the switch and the platform is added there, so it is
                            // added exactly once.
                            Platform platform = null;
                            
                            // Create different objects depending on what type they are
                            switch (root.Name.ToString())
                            {
                                // Root names are matched exactly, including case. A name that
                                // matches no case creates nothing, but its FBXName model has
                                // already been loaded.
                                case "Scenery":
                                    // Animated must be present and hold a boolean word such as
                                    // true or false. A missing tag or other text throws, even
                                    // though the entity is ordinary scenery.
                                    var animatedEl = root.Element("Animated");
                                    var animated = Convert.ToBoolean(animatedEl.Value);
                                    // Scenery is built from the node's model and transform alone
                                    // and then goes straight into the manager.
                                    SceneryEntity scenery = new SceneryEntity(model, position, rotation, scale, level.WorldManager);
                                    level.WorldManager.AddEntity(scenery);
                                    break;
                                // Terrain uses the node's transform twice: once as a single world
                                // matrix for the terrain data, and once as separate parts for the
                                // scenery entity.
                                case "Terrain":
                                    // Scale is applied before rotation, and the translation is
                                    // written into the last row. This is the usual XNA
                                    // scale-rotate-translate order for world matrices.
                                    Matrix terrainMatrix = Matrix.CreateScale(scale) * Matrix.CreateFromQuaternion(rotation);
                                    // Setting Translation writes the position into the matrix's
                                    // last row. A node at 10, 0, 5 therefore gets a matrix whose
                                    // translation is exactly 10, 0, 5, whatever the scale and
                                    // rotation are.
                                    terrainMatrix.Translation = position;
                                    // The terrain goes to the manager's terrain data and is also
                                    // added as a visible scenery entity. These are two separate
                                    // registrations of the same model.
                                    level.WorldManager.AddTerrain(model, terrainMatrix);

                                    SceneryEntity terrain = new SceneryEntity(model, position, rotation, scale, level.WorldManager);
                                    level.WorldManager.AddEntity(terrain);
                                    break;
                                // This name and the later "Melee" case build the same class, but
                                // they are handled differently.
                                case "MeleeEnemy":
                                    Melee melee = new Melee(model, position, rotation, scale, level.WorldManager);
                                    // This kind is registered only as a link target and is never
                                    // passed to AddEntity here.
                                    if (id != null) dictionary.Add(id, melee);
                                    break;
                                // Like MeleeEnemy, this name only records the enemy as a link
                                // target and does not add it to the world here.
                                case "RangedEnemy":
                                    Ranged ranged = new Ranged(model, position, rotation, scale, level.WorldManager);
                                    // Ids share one lookup across every kind. Two entities of any
                                    // kinds with the same id make Add throw ArgumentException and
                                    // stop the load.
                                    if (id != null) dictionary.Add(id, ranged);
                                    break;
                                // A plain trigger is added to the world and its link names are
                                // kept. These names are resolved only after all nodes are read.
                                case "Trigger":
                                    // Each trigger kind below is stored in toLink, which is keyed
                                    // by Trigger, so each of these classes must convert to
                                    // Trigger.
                                    Trigger trigger = new Trigger(model, position, rotation, scale, level.WorldManager);
                                    level.WorldManager.AddEntity(trigger);
                                    // The Links text is split on commas, and the whitespace around
                                    // each comma is dropped. For example, "door1 , plat2,key"
                                    // gives "door1", "plat2" and "key". Leading or trailing spaces
                                    // on the whole string are not removed, so they stay part of
                                    // the first or last name and that lookup fails.
                                    toLink[trigger] = System.Text.RegularExpressions.Regex.Split(root.Element("Links").Value, "\\s*,\\s*");
                                    // Links must be present for every trigger kind. A missing
                                    // Links tag makes Element return null, and Value then throws.
                                    break;
                                case "FlipSwitch":
                                    FlipSwitch flipswitch = new FlipSwitch(model, position, rotation, scale, level.WorldManager);
                                    level.WorldManager.AddEntity(flipswitch);
                                    // The same comma and whitespace split used for Trigger applies
                                    // here, and toLink uses the switch object itself as its key.
                                    toLink[flipswitch] = System.Text.RegularExpressions.Regex.Split(root.Element("Links").Value, "\\s*,\\s*");
                                    break;
                                case "PuzzlePlatformSwitch":
                                    // Start and End each need three comma-separated numbers, such
                                    // as "0,2,10". Fewer parts throw IndexOutOfRangeException.
                                    string[] entryCoords = root.Element("Start").Value.Split(',');
                                    Vector3 entryPoint = new Vector3(Convert.ToSingle(entryCoords[0], System.Globalization.CultureInfo.InvariantCulture), Convert.ToSingle(entryCoords[1], System.Globalization.CultureInfo.InvariantCulture), Convert.ToSingle(entryCoords[2], System.Globalization.CultureInfo.InvariantCulture));
                                    string[] exitCoords = root.Element("End").Value.Split(',');
                                    Vector3 exitPoint = new Vector3(Convert.ToSingle(exitCoords[0], System.Globalization.CultureInfo.InvariantCulture), Convert.ToSingle(exitCoords[1], System.Globalization.CultureInfo.InvariantCulture), Convert.ToSingle(exitCoords[2], System.Globalization.CultureInfo.InvariantCulture));
                                    // The entry and exit points go to the constructor after the
                                    // world manager, in that order.
                                    PuzzlePlatformSwitch puzzlePlatformSwitch = new PuzzlePlatformSwitch(model, position, rotation, scale, level.WorldManager, entryPoint, exitPoint);
                                    level.WorldManager.AddEntity(puzzlePlatformSwitch);
                                    // This kind is added to the world first and has its links
                                    // recorded second. As the linking pass runs later, either
                                    // order gives the same result.
                                    toLink[puzzlePlatformSwitch] = System.Text.RegularExpressions.Regex.Split(root.Element("Links").Value, "\\s*,\\s*");
                                    break;
                                // The reset switch takes no settings beyond the transform and its
                                // Links.
                                case "PPResetSwitch":
                                    PPResetSwitch ppResetSwitch = new PPResetSwitch(model, position, rotation, scale, level.WorldManager);
                                    level.WorldManager.AddEntity(ppResetSwitch);
                                    toLink[ppResetSwitch] = System.Text.RegularExpressions.Regex.Split(root.Element("Links").Value, "\\s*,\\s*");
                                    break;
                                case "KeyResetSwitch":
                                    // ResetPos is a required point in the same "x,y,z" form and is
                                    // passed to the switch's constructor.
                                    string[] resetPosCoords = root.Element("ResetPos").Value.Split(',');
                                    Vector3 resetPosPoint = new Vector3(Convert.ToSingle(resetPosCoords[0], System.Globalization.CultureInfo.InvariantCulture), Convert.ToSingle(resetPosCoords[1], System.Globalization.CultureInfo.InvariantCulture), Convert.ToSingle(resetPosCoords[2], System.Globalization.CultureInfo.InvariantCulture));
                                    KeyResetSwitch resetSwitch = new KeyResetSwitch(model, position, rotation, scale, level.WorldManager, resetPosPoint);
                                    // Here the link list is recorded before AddEntity, unlike the
                                    // other switches. The order does not matter, because linking
                                    // happens after the loop.
                                    toLink[resetSwitch] = System.Text.RegularExpressions.Regex.Split(root.Element("Links").Value, "\\s*,\\s*");
                                    level.WorldManager.AddEntity(resetSwitch);
                                    break;
                                case "PPVectorSwitch":
                                    // Vector is required and is read in the same three-number
                                    // form. It is the only extra value this switch receives.
                                    string[] vecCoords = root.Element("Vector").Value.Split(',');
                                    Vector3 vecPoint = new Vector3(Convert.ToSingle(vecCoords[0], System.Globalization.CultureInfo.InvariantCulture), Convert.ToSingle(vecCoords[1], System.Globalization.CultureInfo.InvariantCulture), Convert.ToSingle(vecCoords[2], System.Globalization.CultureInfo.InvariantCulture));
                                    PPVectorSwitch vectorSwitch = new PPVectorSwitch(model, position, rotation, scale, level.WorldManager, vecPoint);
                                    level.WorldManager.AddEntity(vectorSwitch);
                                    toLink[vectorSwitch] = System.Text.RegularExpressions.Regex.Split(root.Element("Links").Value, "\\s*,\\s*");
                                    break;
                                // A key zone trigger is created with the node's transform only,
                                // and its behaviour depends on the targets named in Links.
                                case "KeyZoneTrigger":
                                    KeyZoneTrigger keyZoneTrigger = new KeyZoneTrigger(model, position, rotation, scale, level.WorldManager);
                                    level.WorldManager.AddEntity(keyZoneTrigger);
                                    toLink[keyZoneTrigger] = System.Text.RegularExpressions.Regex.Split(root.Element("Links").Value, "\\s*,\\s*");
                                    break;
                                // An arrow switch may also be pushed into the free physics group.
                                // Either way, it is added and linked like the other switches.
                                case "ArrowSwitch":
                                    ArrowSwitch arrowSwitch = new ArrowSwitch(model, position, rotation, scale, level.WorldManager);

                                    // The gravity flag is optional. When it is absent or false,
                                    // the switch keeps its default physics group.
                                    if (root.Element("AffectedByGravity") != null && Convert.ToBoolean(root.Element("AffectedByGravity").Value))
                                    {
                                        // Free is assigned after construction, so it overrides
                                        // whatever group the constructor set.
                                        arrowSwitch.physicsGroup = PhysicsGroup.Free;
                                    }


                                    level.WorldManager.AddEntity(arrowSwitch);
                                    toLink[arrowSwitch] = System.Text.RegularExpressions.Regex.Split(root.Element("Links").Value, "\\s*,\\s*");
                                    break;
                                // A ChandelierBreak is both added to the world and registered by
                                // id, and it also gets its own link list.
                                case "ChandelierBreak":
                                    ChandelierBreak chandelierBreak = new ChandelierBreak(model, position, rotation, scale, level.WorldManager);
                                    level.WorldManager.AddEntity(chandelierBreak);
                                    toLink[chandelierBreak] = System.Text.RegularExpressions.Regex.Split(root.Element("Links").Value, "\\s*,\\s*");
                                    // This entity is both a trigger with its own links and a
                                    // target that other triggers can name.
                                    if (id != null) dictionary.Add(id, chandelierBreak);
                                    break;
                                // Ladders take no extra settings, and they are not registered by
                                // id.
                                case "Ladder":
                                    Ladder ladder = new Ladder(model, position, rotation, scale, level.WorldManager);
                                    level.WorldManager.AddEntity(ladder);
                                    break;
                                case "LadderBackForth":
                                    // Velocity and EndPosition are both required for a moving
                                    // ladder. For example, "0,1,0" and "0,10,0".
                                    string[] ladderVelocityCoords = root.Element("Velocity").Value.Split(',');
                                    Vector3 ladderVelocity = new Vector3(Convert.ToSingle(ladderVelocityCoords[0], System.Globalization.CultureInfo.InvariantCulture), Convert.ToSingle(ladderVelocityCoords[1], System.Globalization.CultureInfo.InvariantCulture), Convert.ToSingle(ladderVelocityCoords[2], System.Globalization.CultureInfo.InvariantCulture));
                                    string[] endPositionCoords = root.Element("EndPosition").Value.Split(',');
                                    Vector3 endPositionPoint = new Vector3(Convert.ToSingle(endPositionCoords[0], System.Globalization.CultureInfo.InvariantCulture), Convert.ToSingle(endPositionCoords[1], System.Globalization.CultureInfo.InvariantCulture), Convert.ToSingle(endPositionCoords[2], System.Globalization.CultureInfo.InvariantCulture));
                                    // Velocity goes before the end position in the constructor,
                                    // and both come after the world manager.
                                    LadderBackForth ladderBackForth = new LadderBackForth(model, position, rotation, scale, level.WorldManager, ladderVelocity, endPositionPoint);
                                    level.WorldManager.AddEntity(ladderBackForth);
                                    break;
                                // The key is added to the world and, when it has an id, can also
                                // be named in a trigger's Links.
                                case "SkeletonKey":
                                    SkeletonKey key = new SkeletonKey(model, position, rotation, scale, level.WorldManager);
                                    level.WorldManager.AddEntity(key);
                                    if (id != null) dictionary.Add(id, key);
                                    break;
                                // The door is not added to the id lookup, so a Links entry naming
                                // its id throws in the linking pass.
                                case "LockedDoor":
                                    LockedDoor door = new LockedDoor(model, position, rotation, scale, level.WorldManager);
                                    level.WorldManager.AddEntity(door);
                                    break;
                                // A game wall takes no extra settings and is not a link target.
                                case "GameWall":
                                    GameWall gameWall = new GameWall(model, position, rotation, scale, level.WorldManager);
                                    level.WorldManager.AddEntity(gameWall);
                                    break;
                                // The skybox uses the node's model and transform, like scenery,
                                // but it is never passed to AddEntity.
                                case "Skybox":
                                    SceneryEntity skybox = new SceneryEntity(model, position, rotation, scale, level.WorldManager);
                                    // The skybox is held by the manager directly rather than
                                    // through AddEntity. A later Skybox node replaces an earlier
                                    // one.
                                    level.WorldManager.Skybox = skybox;
                                    break;
                                // A KillBox is built from the node's model and transform with no
                                // further settings.
                                case "KillBox":
                                    KillBox kbox = new KillBox(model, position, rotation, scale, level.WorldManager);
                                    level.WorldManager.AddEntity(kbox);
                                    break;
                                case "BallAndChain":
                                    // UpVelocity is required and read as a single
                                    // invariant-culture number, such as "7.5".
                                    float velocity = Convert.ToSingle(root.Element("UpVelocity").Value, System.Globalization.CultureInfo.InvariantCulture);
                                    BallAndChain ball = new BallAndChain(model, position, rotation, scale, level.WorldManager, velocity);
                                    level.WorldManager.AddEntity(ball);
                                    break;
                                // This case name and the class name differ in case, but only the
                                // case name has to match the data.
                                case "AccurateKillBox":
                                    AccurateKillbox killbox = new AccurateKillbox(model, position, rotation, scale, level.WorldManager);
                                    level.WorldManager.AddEntity(killbox);
                                    break;
                                // A fire kill box takes only the node's model and transform.
                                case "FireKillBox":
                                    FireKillBox fireKillBox = new FireKillBox(model, position, rotation, scale, level.WorldManager);
                                    level.WorldManager.AddEntity(fireKillBox);
                                    break;
                                // A chest holds one hat. Both the hat and the chest's own FBXName
                                // model are loaded here.
                                case "Chest":
                                    // Contents is required and gives one name used for two
                                    // lookups: a model path under Models/ and a hat class name.
                                    var contents = root.Element("Contents").Value;
                                    var hatModel = level.Content.Load<Model>("Models/" + contents);
                                    // The chest's Contents must name both a hat class and a model
                                    // under Models/. An unknown class name skips the chest
                                    // entirely, but the model has already been loaded.
                                    var t = Type.GetType("HeroesOfHat.Entity.Hats." + contents);
                                    if (t == null) break;
                                    // The first public constructor is assumed to take a model, a
                                    // hero and a content manager in that order. The hero is null
                                    // because no one owns the hat yet.
                                    ConstructorInfo ci = t.GetConstructors()[0];
                                    // The constructed hat is cast to Hat, so a class of that name
                                    // that is not a Hat throws InvalidCastException.
                                    var chestHat = (Hat)ci.Invoke(new object[] { hatModel, null, level.Content });
                                    // The hat goes in first, followed by the chest's own model
                                    // from FBXName.
                                    var chest = new Chest(chestHat, model, position, rotation, scale, level.WorldManager);
                                    level.WorldManager.AddEntity(chest);
                                    // A chest with an id can be named in a trigger's Links.
                                    if (id != null) dictionary.Add(id, chest);
                                    break;
                                // The chandelier is registered by id before it is added. This
                                // order has no effect, because links are resolved later.
                                case "Chandelier":
                                    var ch = new Chandelier(model, position, rotation, scale, level.WorldManager);
                                    if (id != null) dictionary.Add(id, ch);
                                    level.WorldManager.AddEntity(ch);
                                    break;
                                // A rope is a link source only. It is not added to the id lookup,
                                // so no trigger can target it.
                                case "ChandelierRope":
                                    var rope = new ChandelierRope(model, position, rotation, scale, level.WorldManager);
                                    toLink[rope] = System.Text.RegularExpressions.Regex.Split(root.Element("Links").Value, "\\s*,\\s*");
                                    level.WorldManager.AddEntity(rope);
                                    break;
                                // A ballista's direction and interval are required, and the rest
                                // of its settings are optional overrides.
                                case "Ballista":
                                    // Set direction vector for arrows
                                    string[] dirCoords = root.Element("Direction").Value.Split(',');
                                    // Direction needs three numbers, such as "1,0,0". The
                                    // constructor receives this value unchanged.
                                    Vector3 dirVector = new Vector3(Convert.ToSingle(dirCoords[0], System.Globalization.CultureInfo.InvariantCulture), 
                                                                    Convert.ToSingle(dirCoords[1], System.Globalization.CultureInfo.InvariantCulture), 
                                                                    Convert.ToSingle(dirCoords[2], System.Globalization.CultureInfo.InvariantCulture));

                                    // Interval is required, and each optional setting below
                                    // overrides the ballista's defaults only when its tag is
                                    // present.
                                    float ballistaInterval = Convert.ToSingle(root.Element("Interval").Value, System.Globalization.CultureInfo.InvariantCulture);

                                    // This constructor takes the world manager first and the model
                                    // after scale, unlike most entity constructors in this method.
                                    Ballista ballista = new Ballista(level.WorldManager, position, rotation, scale, model, dirVector, ballistaInterval);
                                    
                                    // Check for special parameters and set them if they exist
                                    if (root.Element("UseRandomInterval") != null)
                                    {
                                        // Only a present tag changes the flag, and its text must
                                        // be a boolean word or Convert throws FormatException.
                                        ballista.useRandomInterval = Convert.ToBoolean(root.Element("UseRandomInterval").Value);
                                    }

                                    // If the PhysicsFree tag is present, it always sets the group,
                                    // either to free or to kinematic. If the tag is absent, the
                                    // constructor's default group stays.
                                    if (root.Element("PhysicsFree") != null)
                                    {
                                        // True and false both assign a group here. Only an absent
                                        // tag leaves the constructor's group in place.
                                        bool physicsFree = Convert.ToBoolean(root.Element("PhysicsFree").Value);
                                        if (physicsFree)
                                        {
                                            ballista.physicsGroup = PhysicsGroup.Free;
                                        }
                                        else
                                        {
                                            ballista.physicsGroup = PhysicsGroup.Kinematic;
                                        }
                                    }

                                    // Only a true value switches the projectile type. False or an
                                    // absent tag keeps the type the constructor set.
                                    if (root.Element("ArrowPlatform") != null && Convert.ToBoolean(root.Element("ArrowPlatform").Value))
                                    {
                                        ballista.projectileType = Turret.ProjectileType.ArrowPlatform;
                                    }

                                    if (root.Element("StartDelay") != null)
                                    {
                                        // StartDelay is optional for a ballista and is read as an
                                        // invariant-culture number.
                                        ballista.StartDelay = Convert.ToSingle(root.Element("StartDelay").Value, System.Globalization.CultureInfo.InvariantCulture);
                                    }

                                    if (root.Element("ArrowsPerCluster") != null)
                                    {
                                        // ArrowsPerCluster must be a whole number such as "3".
                                        // Convert.ToInt32 uses the current culture and throws on
                                        // text like "3.5".
                                        ballista.ArrowsPerCluster = Convert.ToInt32(root.Element("ArrowsPerCluster").Value);
                                    }

                                    level.WorldManager.AddEntity(ballista);
                                    break;
                                // Interval is the only required bomb thrower setting, and the
                                // others overwrite defaults only when their tags exist.
                                case "BombThrower":
                                    float bombInterval = Convert.ToSingle(root.Element("Interval").Value, System.Globalization.CultureInfo.InvariantCulture);
                                    BombThrower bombThrower;
                                    
                                    // Without AttackDistance, the overload that leaves the
                                    // distance at the thrower's default is used.
                                    if (root.Element("AttackDistance") != null)
                                    {
                                        float attackDistance = Convert.ToSingle(root.Element("AttackDistance").Value, System.Globalization.CultureInfo.InvariantCulture);
                                        // With AttackDistance present, its number is passed as an
                                        // extra constructor argument after the interval.
                                        bombThrower = new BombThrower(level.WorldManager, position, rotation, scale, model, bombInterval, attackDistance);
                                    }
                                    else
                                    {
                                        bombThrower = new BombThrower(level.WorldManager, position, rotation, scale, model, bombInterval);
                                    }

                                    // Check for special parameters and set them if they exist

                                    if (root.Element("UseRandomInterval") != null)
                                    {
                                        // These optional tags are read one by one, so their order
                                        // in the data does not matter.
                                        bombThrower.useRandomInterval = Convert.ToBoolean(root.Element("UseRandomInterval").Value);
                                    }

                                    if (root.Element("StartDelay") != null)
                                    {
                                        bombThrower.StartDelay = Convert.ToSingle(root.Element("StartDelay").Value, System.Globalization.CultureInfo.InvariantCulture);
                                    }

                                    if (root.Element("UseFixedTarget") != null)
                                    {
                                        // UseFixedTarget and FixedTargetPoint are separate tags,
                                        // and each is applied whether or not the other is present.
                                        bombThrower.UseFixedTarget = Convert.ToBoolean(root.Element("UseFixedTarget").Value);
                                    }

                                    // Set fixed target point for bombs
                                    if (root.Element("FixedTargetPoint") != null)
                                    {
                                        // FixedTargetPoint uses the same "x,y,z" form and throws
                                        // on fewer than three parts.
                                        string[] fixedTarCoords = root.Element("FixedTargetPoint").Value.Split(',');
                                        Vector3 fixedTargetVector = new Vector3(Convert.ToSingle(fixedTarCoords[0], System.Globalization.CultureInfo.InvariantCulture),
                                                                                Convert.ToSingle(fixedTarCoords[1], System.Globalization.CultureInfo.InvariantCulture),
                                                                                Convert.ToSingle(fixedTarCoords[2], System.Globalization.CultureInfo.InvariantCulture));

                                        bombThrower.FixedTarget = fixedTargetVector;
                                    }

                                    if (root.Element("ExplodeOnContact") != null)
                                    {
                                        // ExplodeOnContact is set only when the tag exists, and
                                        // its text must be true or false.
                                        bombThrower.bombsExplodeOnContact = Convert.ToBoolean(root.Element("ExplodeOnContact").Value);
                                    }
                                    

                                    level.WorldManager.AddEntity(bombThrower);
                                    break;
                                // A bomb drop receives only the model, the position and the drop
                                // interval. The node's rotation and scale are not passed to it.
                                case "BombDrop":
                                    // TimeBetweenDrops is required and read with the invariant
                                    // culture.
                                    float timeBetweenDrops = Convert.ToSingle(root.Element("TimeBetweenDrops").Value, System.Globalization.CultureInfo.InvariantCulture);
                                    BombDrop bombDrop = new BombDrop(level.WorldManager, model, position, timeBetweenDrops);
                                    level.WorldManager.AddEntity(bombDrop);
                                    break;
                                // A standard flying enemy needs Target and Speed. Target is passed
                                // to the constructor right after the position.
                                case "BumbleBearStandard":
                                    // Set target point
                                    string[] tarCoords = root.Element("Target").Value.Split(',');
                                    Vector3 targetPoint = new Vector3(Convert.ToSingle(tarCoords[0], System.Globalization.CultureInfo.InvariantCulture), 
                                                                      Convert.ToSingle(tarCoords[1], System.Globalization.CultureInfo.InvariantCulture), 
                                                                      Convert.ToSingle(tarCoords[2], System.Globalization.CultureInfo.InvariantCulture));

                                    float speed = Convert.ToSingle(root.Element("Speed").Value, System.Globalization.CultureInfo.InvariantCulture);
                                    // The constructor takes the target and speed between the
                                    // position and the rotation, so the usual argument order does
                                    // not apply.
                                    FlyingEnemy flyEnemy = new FlyingEnemy(model, position, targetPoint, speed, rotation, scale, level.WorldManager);
                                    level.WorldManager.AddEntity(flyEnemy);
                                    break;
                                // A shooting flying enemy additionally needs Interval, which is
                                // passed after the scale.
                                case "BumbleBearShooting":
                                    // Set target point
                                    string[] tarInterCoords = root.Element("Target").Value.Split(',');
                                    Vector3 targetInterPoint = new Vector3(Convert.ToSingle(tarInterCoords[0], System.Globalization.CultureInfo.InvariantCulture),
                                                                      Convert.ToSingle(tarInterCoords[1], System.Globalization.CultureInfo.InvariantCulture),
                                                                      Convert.ToSingle(tarInterCoords[2], System.Globalization.CultureInfo.InvariantCulture));
                                    float speedInter = Convert.ToSingle(root.Element("Speed").Value, System.Globalization.CultureInfo.InvariantCulture);
                                    float interval = Convert.ToSingle(root.Element("Interval").Value, System.Globalization.CultureInfo.InvariantCulture);
                                    // The world manager comes last, after the interval.
                                    var flyShootEnemy = new FlyingShootingEnemy(model, position, targetInterPoint, speedInter, rotation, scale, interval, level.WorldManager);
                                    level.WorldManager.AddEntity(flyShootEnemy);
                                    break;
                                // A ramming flying enemy needs Target and Speed, the same as the
                                // standard one.
                                case "BumbleBearRamming":
                                    // Set target point
                                    string[] tarRamCoords = root.Element("Target").Value.Split(',');
                                    Vector3 targetRamPoint = new Vector3(Convert.ToSingle(tarRamCoords[0], System.Globalization.CultureInfo.InvariantCulture),
                                                                      Convert.ToSingle(tarRamCoords[1], System.Globalization.CultureInfo.InvariantCulture),
                                                                      Convert.ToSingle(tarRamCoords[2], System.Globalization.CultureInfo.InvariantCulture));
                                    float ramSpeed = Convert.ToSingle(root.Element("Speed").Value, System.Globalization.CultureInfo.InvariantCulture);
                                    var flyRamEnemy = new FlyingRammingEnemy(model, position, targetRamPoint, ramSpeed, rotation, scale, level.WorldManager);
                                    level.WorldManager.AddEntity(flyRamEnemy);
                                    break;
                                // A snail needs four tags: InitialTravelDirection, TravelDistance,
                                // Up and Speed. A missing one throws.
                                case "Snail":
                                    // Set travel directions
                                    string[] travCoords = root.Element("InitialTravelDirection").Value.Split(',');
                                    Vector3 initialTravelPoint = new Vector3(Convert.ToSingle(travCoords[0], System.Globalization.CultureInfo.InvariantCulture),
                                                                      Convert.ToSingle(travCoords[1], System.Globalization.CultureInfo.InvariantCulture),
                                                                      Convert.ToSingle(travCoords[2], System.Globalization.CultureInfo.InvariantCulture));
                                    // TravelDistance is a single number, and it is passed after
                                    // the travel direction.
                                    float travDistance = Convert.ToSingle(root.Element("TravelDistance").Value, System.Globalization.CultureInfo.InvariantCulture);
                                    // Up is a required three-number vector, such as "0,1,0".
                                    string[] upCoords = root.Element("Up").Value.Split(',');
                                    Vector3 upVector = new Vector3(Convert.ToSingle(upCoords[0], System.Globalization.CultureInfo.InvariantCulture),
                                                                      Convert.ToSingle(upCoords[1], System.Globalization.CultureInfo.InvariantCulture),
                                                                      Convert.ToSingle(upCoords[2], System.Globalization.CultureInfo.InvariantCulture));
                                    float snailSpeed = Convert.ToSingle(root.Element("Speed").Value, System.Globalization.CultureInfo.InvariantCulture);
                                    // The snail always uses the Enemy_Snail skinned model. The
                                    // FBXName model loaded above is not passed in.
                                    var snail = new Snail(level.Content.Load<SkinnedModel>("Models/Enemy_Snail"), 
                                                          position, rotation, scale, initialTravelPoint, travDistance, upVector, 
                                                          snailSpeed, level.WorldManager);
                                    level.WorldManager.AddEntity(snail);
                                    break;
                                // A geyser rock needs LaunchSpeed, StartDelay and
                                // TimeBetweenLaunches, and each is required.
                                case "GeyserRock":
                                    // Set launch speed
                                    float launchSpeed = Convert.ToSingle(root.Element("LaunchSpeed").Value, System.Globalization.CultureInfo.InvariantCulture);
                                    // Unlike the ballista and bomb thrower, StartDelay has no
                                    // default here. A missing tag throws.
                                    float startDelay = Convert.ToSingle(root.Element("StartDelay").Value, System.Globalization.CultureInfo.InvariantCulture);
                                    float timeBetweenLaunches = Convert.ToSingle(root.Element("TimeBetweenLaunches").Value, System.Globalization.CultureInfo.InvariantCulture);
                                    GeyserRock geyser = new GeyserRock(model, position, rotation, scale, launchSpeed, level.WorldManager);
                                    // The delay and interval are set as properties after
                                    // construction, not through the constructor.
                                    geyser.StartDelay = startDelay;
                                    geyser.TimeBetweenLaunches = timeBetweenLaunches;
                                    level.WorldManager.AddEntity(geyser);
                                    break;
                                // A Rejector takes only the node's model and transform.
                                case "Rejector":
                                    Rejector rejector = new Rejector(model, position, rotation, scale, level.WorldManager);
                                    level.WorldManager.AddEntity(rejector);
                                    break;
                                // Spikes need an Index, and it is applied after construction.
                                case "SimplerSpikes":
                                    var spikes = new SimplerSpikes(model, position, rotation, scale, level.WorldManager);
                                    // Index must be a whole number, and it is converted with the
                                    // current culture.
                                    int spikeIndex = Convert.ToInt32(root.Element("Index").Value);
                                    spikes.SpikeIndex = spikeIndex;
                                    level.WorldManager.AddEntity(spikes);
                                    break;
                                // The FBXName model loaded above is ignored here.
                                case "SimpleDragon":
                                    // The dragon always uses the Enemy_Dragon skinned model. It
                                    // also gets a separate kill box tied to it, which is added
                                    // right after it.
                                    var dragon = new SimpleDragon(level.Content.Load<SkinnedModel>("Models/Enemy_Dragon"), position, rotation, scale, level.WorldManager);
                                    level.WorldManager.AddEntity(dragon);
                                    // The kill box is built from the dragon itself, and it takes
                                    // neither a model nor a transform from the node.
                                    var dragonkillZone = new DragonKillBox(level.WorldManager, dragon);
                                    level.WorldManager.AddEntity(dragonkillZone); 
                                    break;
                                // Unlike MeleeEnemy, this name adds the enemy to the world and
                                // never records its id, so it cannot be a link target.
                                case "Melee":
                                    Melee meleeEnemy = new Melee(model, position, rotation, scale, level.WorldManager);
                                    level.WorldManager.AddEntity(meleeEnemy);
                                    break;
                                // Like "Melee", this adds the enemy to the world and ignores any
                                // id.
                                case "Ranged":
                                    Ranged rangedEnemy = new Ranged(model, position, rotation, scale, level.WorldManager);
                                    level.WorldManager.AddEntity(rangedEnemy);
                                    break;
                                // A StealthStriker takes only the node's model and transform.
                                case "StealthStriker":
                                    StealthStriker striker = new StealthStriker(model, position, rotation, scale, level.WorldManager);
                                    level.WorldManager.AddEntity(striker);
                                    break;
                                // The fly trap is both added to the world and, when it has an id,
                                // made a link target.
                                case "VenusFlyTrap":
                                    VenusFlyTrap flyTrap = new VenusFlyTrap(model, position, rotation, scale, level.WorldManager);
                                    level.WorldManager.AddEntity(flyTrap);
                                    if (id != null) dictionary.Add(id, flyTrap);
                                    break;
                                // Each platform case only builds the platform and records its id.
                                // The shared settings and AddEntity follow after the switch.
                                case "Platform":
                                    Platform p = new Platform(model, position, rotation, scale, level.WorldManager);
                                    if (id != null) dictionary.Add(id, p);
                                    platform = p;
                                    break;
                                // Number is required. int.Parse reads it with the current culture
                                // and throws on text like "2.0".
                                case "Collectable":
                                    var number = int.Parse(root.Element("Number").Value);
                                    // The node's rotation is not used, and a fixed rotation about
                                    // Vector3.Up is built instead. Scale is doubled, so a node
                                    // scale of 1, 1, 1 becomes 2, 2, 2.
                                    Collectable collectable = new Collectable(number, model, position, Quaternion.CreateFromAxisAngle(Vector3.Up, -90), scale * 2, level.WorldManager);
                                    level.WorldManager.AddEntity(collectable);
                                    // Number is used as the index into the level's collectables,
                                    // so it must lie within that collection. Two collectables with
                                    // the same Number leave the later one in that slot.
                                    level.Collectables[number] = collectable;
                                    break;
                                // An elliptical platform needs Focus1, Focus2 and Period. The
                                // focus points use the same "x,y,z" form.
                                case "PlatformElliptical":
                                    string[] foc1 = root.Element("Focus1").Value.Split(',');
                                    Vector3 focus1 = new Vector3(Convert.ToSingle(foc1[0], System.Globalization.CultureInfo.InvariantCulture),
                                                                      Convert.ToSingle(foc1[1], System.Globalization.CultureInfo.InvariantCulture),
                                                                      Convert.ToSingle(foc1[2], System.Globalization.CultureInfo.InvariantCulture));
                                    string[] foc2 = root.Element("Focus2").Value.Split(',');
                                    Vector3 focus2 = new Vector3(Convert.ToSingle(foc2[0], System.Globalization.CultureInfo.InvariantCulture),
                                                                      Convert.ToSingle(foc2[1], System.Globalization.CultureInfo.InvariantCulture),
                                                                      Convert.ToSingle(foc2[2], System.Globalization.CultureInfo.InvariantCulture));
                                    // Period is a single invariant-culture number, and it is
                                    // passed after the two foci.
                                    float period = Convert.ToSingle(root.Element("Period").Value, System.Globalization.CultureInfo.InvariantCulture);
                                    PlatformElliptical pElliptical = new PlatformElliptical(model, position, rotation, scale, level.WorldManager, focus1, focus2, period);
                                    if (id != null) dictionary.Add(id, pElliptical);
                                    platform = pElliptical;
                                    break;
                                // A back-and-forth platform needs Velocity and EndPosition as
                                // three-number vectors.
                                case "PlatformBackForth":
                                    string[] velCoords = root.Element("Velocity").Value.Split(',');
                                    Vector3 backForthVelocity = new Vector3(Convert.ToSingle(velCoords[0], System.Globalization.CultureInfo.InvariantCulture),
                                                                      Convert.ToSingle(velCoords[1], System.Globalization.CultureInfo.InvariantCulture),
                                                                      Convert.ToSingle(velCoords[2], System.Globalization.CultureInfo.InvariantCulture));
                                    string[] positionCoords = root.Element("EndPosition").Value.Split(',');
                                    Vector3 endPosition = new Vector3(Convert.ToSingle(positionCoords[0], System.Globalization.CultureInfo.InvariantCulture),
                                                                      Convert.ToSingle(positionCoords[1], System.Globalization.CultureInfo.InvariantCulture),
                                                                      Convert.ToSingle(positionCoords[2], System.Globalization.CultureInfo.InvariantCulture));
                                    PlatformBackForth pBF = new PlatformBackForth(model, position, rotation, scale, level.WorldManager, backForthVelocity, endPosition);
                                    if (id != null) dictionary.Add(id, pBF);
                                    platform = pBF;
                                    break;
                                case "PlatformRotate":
                                    // The rotating platform gets two zero vectors for its extra
                                    // arguments, and the data supplies no values for them.
                                    PlatformRotate pR = new PlatformRotate(model, position, rotation, scale, level.WorldManager, Vector3.Zero, Vector3.Zero);
                                    if (id != null) dictionary.Add(id, pR);
                                    platform = pR;
                                    break;
                                // A reset platform reads the same Velocity and EndPosition tags as
                                // the back-and-forth platform.
                                case "PlatformReset":
                                    string[] resVelCoords = root.Element("Velocity").Value.Split(',');
                                    Vector3 resVelocity = new Vector3(Convert.ToSingle(resVelCoords[0], System.Globalization.CultureInfo.InvariantCulture),
                                                                      Convert.ToSingle(resVelCoords[1], System.Globalization.CultureInfo.InvariantCulture),
                                                                      Convert.ToSingle(resVelCoords[2], System.Globalization.CultureInfo.InvariantCulture));
                                    string[] resPosCoords = root.Element("EndPosition").Value.Split(',');
                                    Vector3 resEndPosition = new Vector3(Convert.ToSingle(resPosCoords[0], System.Globalization.CultureInfo.InvariantCulture),
                                                                      Convert.ToSingle(resPosCoords[1], System.Globalization.CultureInfo.InvariantCulture),
                                                                      Convert.ToSingle(resPosCoords[2], System.Globalization.CultureInfo.InvariantCulture));
                                    PlatformReset pR2 = new PlatformReset(model, position, rotation, scale, level.WorldManager, resVelocity, resEndPosition);
                                    if (id != null) dictionary.Add(id, pR2);
                                    platform = pR2;
                                    break;
                                // A trigger platform reads Velocity and EndPosition plus NumTrigs.
                                case "PlatformTrigger":
                                    string[] trigVelCoords = root.Element("Velocity").Value.Split(',');
                                    Vector3 trigVelocity = new Vector3(Convert.ToSingle(trigVelCoords[0], System.Globalization.CultureInfo.InvariantCulture),
                                                                       Convert.ToSingle(trigVelCoords[1], System.Globalization.CultureInfo.InvariantCulture),
                                                                       Convert.ToSingle(trigVelCoords[2], System.Globalization.CultureInfo.InvariantCulture));
                                    string[] trigPosCoords = root.Element("EndPosition").Value.Split(',');
                                    Vector3 trigEndPosition = new Vector3(Convert.ToSingle(trigPosCoords[0], System.Globalization.CultureInfo.InvariantCulture),
                                                                          Convert.ToSingle(trigPosCoords[1], System.Globalization.CultureInfo.InvariantCulture),
                                                                          Convert.ToSingle(trigPosCoords[2], System.Globalization.CultureInfo.InvariantCulture));
                                    // NumTrigs must be a whole number, and it is passed last to
                                    // the constructor.
                                    int trigCount = Convert.ToInt32(root.Element("NumTrigs").Value);
                                    PlatformTrigger pT = new PlatformTrigger(model, position, rotation, scale, level.WorldManager, trigVelocity, trigEndPosition, trigCount);
                                    if (id != null) dictionary.Add(id, pT);
                                    platform = pT;
                                    break;
                                // An increment platform reads SwitchedVelocity and Increment, both
                                // as three-number vectors.
                                case "PlatformIncrement":
                                    string[] incStartVelCoords = root.Element("SwitchedVelocity").Value.Split(',');
                                    Vector3 incrementStartVelocity = new Vector3(Convert.ToSingle(incStartVelCoords[0], System.Globalization.CultureInfo.InvariantCulture),
                                                                       Convert.ToSingle(incStartVelCoords[1], System.Globalization.CultureInfo.InvariantCulture),
                                                                       Convert.ToSingle(incStartVelCoords[2], System.Globalization.CultureInfo.InvariantCulture));
                                    string[] incVelCoords = root.Element("Increment").Value.Split(',');
                                    Vector3 incrementVelocity = new Vector3(Convert.ToSingle(incVelCoords[0], System.Globalization.CultureInfo.InvariantCulture),
                                                                          Convert.ToSingle(incVelCoords[1], System.Globalization.CultureInfo.InvariantCulture),
                                                                          Convert.ToSingle(incVelCoords[2], System.Globalization.CultureInfo.InvariantCulture));
                                    PlatformIncrement pInc = new PlatformIncrement(model, position, rotation, scale, level.WorldManager, incrementStartVelocity, incrementVelocity);
                                    if (id != null) dictionary.Add(id, pInc);
                                    platform = pInc;
                                    break;
                                // A puzzle platform needs a single Speed value.
                                case "PuzzlePlatform":
                                    float ppspeed = Convert.ToSingle(root.Element("Speed").Value, System.Globalization.CultureInfo.InvariantCulture);
                                    PuzzlePlatform pP = new PuzzlePlatform(model, position, rotation, scale, level.WorldManager, ppspeed);
                                    if (id != null) dictionary.Add(id, pP);
                                    platform = pP;
                                    break;
                                case "CheckPoint":
                                    // Checkpoint 0 is both the level start and the initial respawn
                                    // point. If several checkpoints have Number 0, the last one
                                    // read wins.
                                    var cp = int.Parse(root.Element("Number").Value);
                                    // Every checkpoint loads this same fixed model and passes it
                                    // alongside its own FBXName model.
                                    var cpModel = level.Content.Load<Model>("Models/openingbook_checkpoint");
                                    // The checkpoint number is passed after the world manager, and
                                    // the fixed model comes last.
                                    CheckPoint check = new CheckPoint(model, position, rotation, scale, level.WorldManager, cp, cpModel);
                                    if (cp == 0)
                                    {
                                        // AddPlayers later spawns the hero from LastCheckPoint, so
                                        // a level with no checkpoint 0 must get that checkpoint
                                        // from elsewhere.
                                        level.WorldManager.StartingCheckpoint = check;
                                        level.WorldManager.LastCheckPoint = check;
                                    }
                                    level.WorldManager.AddEntity(check);

                                    // Every checkpoint gets a fixed spawn area of 13 by 10 by 3
                                    // centred on its position, whatever the checkpoint's scale is.
                                    SpawnArea checkSpawn = new SpawnArea(position, new Vector3(13, 10, 3), level.WorldManager);
                                    // The spawn area is a separate entity. It is added right after
                                    // its checkpoint.
                                    level.WorldManager.AddEntity(checkSpawn);
                                    break;
                                // The level finish takes only the node's model and transform.
                                case "Finish":
                                    LevelFinish finish = new LevelFinish(model, position, rotation, scale, level.WorldManager);
                                    level.WorldManager.AddEntity(finish);
                                    break;
                                // TargetPoint is required in "x,y,z" form, and it is passed first
                                // to the push box.
                                case "PushBox":
                                    string[] tarBoxCoords = root.Element("TargetPoint").Value.Split(',');
                                    Vector3 tarBoxPoint = new Vector3(Convert.ToSingle(tarBoxCoords[0], System.Globalization.CultureInfo.InvariantCulture),
                                                                      Convert.ToSingle(tarBoxCoords[1], System.Globalization.CultureInfo.InvariantCulture),
                                                                      Convert.ToSingle(tarBoxCoords[2], System.Globalization.CultureInfo.InvariantCulture));
                                    // The push box receives no model from this loader. Only its
                                    // target point and transform are passed.
                                    PushBox pbox = new PushBox(tarBoxPoint, position, rotation, scale, level.WorldManager);
                                    level.WorldManager.AddEntity(pbox);
                                    break;
                                // A ChokePoint takes only the node's model and transform.
                                case "ChokePoint":
                                    ChokePoint chokePoint = new ChokePoint(model, position, rotation, scale, level.WorldManager);
                                    level.WorldManager.AddEntity(chokePoint);
                                    break;
                            }
                            // Only the platform cases set this variable, so the settings below
                            // apply to platforms alone. BounceType is matched exactly: "Squish"
                            // gives Squish, and anything else, including a missing tag or
                            // "squish", gives Wiggle.
                            if (platform != null)
                            {
                                //Platform bouncing and oneway
                                if (root.Element("BounceType") != null && root.Element("BounceType").Value == "Squish")
                                {
                                    platform.bounceType = BounceEffect.Squish;
                                }
                                else platform.bounceType = BounceEffect.Wiggle;
                                // Bounce is optional and uses the "x,y,z" form, for example
                                // "0,2,0".
                                if (root.Element("Bounce") != null)
                                {
                                    string[] strCoords = root.Element("Bounce").Value.Split(',');
                                    // A Bounce value that does not have exactly three parts is
                                    // ignored, and the platform keeps its default bounce.
                                    if (strCoords.Length == 3)
                                    {
                                        // Unlike the other vectors, a Bounce with the wrong part
                                        // count is skipped rather than throwing.
                                        platform.bounce = new Vector3(Convert.ToSingle(strCoords[0], System.Globalization.CultureInfo.InvariantCulture),
                                                                  Convert.ToSingle(strCoords[1], System.Globalization.CultureInfo.InvariantCulture),
                                                                  Convert.ToSingle(strCoords[2], System.Globalization.CultureInfo.InvariantCulture));
                                    }
                                }
                                if (root.Element("BounceEffect") != null)
                                {
                                    try
                                    {
                                        var bounceEffect = (BounceEffect)(Enum.Parse(typeof(BounceEffect), root.Element("BounceEffect").Value, true));
                                    }
                                    catch { }
                                }

                                // OneWay true puts the platform in the one-way Platform group and
                                // false puts it in Fixed. Boolean.Parse throws on text other than
                                // true or false.
                                if (root.Element("OneWay") != null)
                                {
                                    // Boolean.Parse accepts true or false in any case.
                                    if (Boolean.Parse(root.Element("OneWay").Value))
                                    {
                                        platform.physicsGroup = PhysicsGroup.Platform;
                                    }
                                    else
                                    {
                                        platform.physicsGroup = PhysicsGroup.Fixed;
                                    }
                                }
                                if (root.Element("PlatformType") != null)
                                {
                                    // Names are matched ignoring case. An unknown name is
                                    // swallowed and leaves the platform's type unchanged.
                                    try
                                    {
                                        // The text is matched ignoring case, so "moving" and
                                        // "Moving" give the same value.
                                        PlatformType pt = (PlatformType)(Enum.Parse(typeof(PlatformType), root.Element("PlatformType").Value, true));
                                        platform.platformType = pt;
                                    }
                                    catch { }
                                }
                                // The platform is added only after all shared settings are
                                // applied.
                                level.WorldManager.AddEntity(platform);
                            }
                        }
                    }
                }
            }

            // Add the players into the level
            AddPlayers(level, level.WorldManager.LastCheckPoint, hats);

            // Link objects together with triggers
            foreach (KeyValuePair<Trigger, string[]> pair in toLink)
            {
                // A trigger may list several names, and each one resolved is handed to AddLink in
                // the order listed.
                foreach (var link in pair.Value)
                {
                    // The linking pass runs only after every node has been read, so a trigger may
                    // name a target that appears later in the file. Each name must match an id
                    // registered in the lookup, or the indexer throws KeyNotFoundException and the
                    // load stops partway.
                    pair.Key.AddLink(dictionary[link]);
                }
            }

            // True is reached only after the hero is added and every link is resolved.
            return true;
        }

        /// <summary>
        /// Builds the single hero at the given checkpoint, gives it the hats named in the three
        /// slots, and replaces level.Heroes with a list holding that hero.
        /// </summary>
        private static void AddPlayers(GamePlayScene level, CheckPoint checkpoint, string[] hats)
        {
            // This list is filled with just one hero. It then becomes the level's hero list.
            List<Hero> heroes = new List<Hero>();

            // The player's index selects both the hero model and the hero colour, so it must be
            // within both GameConstants arrays.
            int pIndex = level.ControllingPlayer.playerIntIndex;

            // The hero model name comes from a table, and the content manager loads it as a
            // skinned model.
            SkinnedModel model = level.Content.Load<SkinnedModel>(GameConstants.HERO_MODEL_NAMES[pIndex]);
            // The same index picks the colour that is passed to the hero constructor.
            Color color = GameConstants.HERO_COLORS[pIndex];

            // The hero starts one unit along Z from the checkpoint, and the checkpoint must not be
            // null here.
            var h = new Hero(model, new Vector3(checkpoint.Position.X, checkpoint.Position.Y, checkpoint.Position.Z + 1), level.ControllingPlayer, level.WorldManager, color, level.Content);

            // The counter is declared outside the loops because both loops below reuse it.
            int i2;
            // Slot numbers are fixed to buttons: slot 0 gets Hat1, slot 1 gets Hat2 and slot 2
            // gets Hat3. An empty or unknown slot leaves its button unassigned.
            for (i2 = 0; i2 < 3; i2++)
            {
                // "NoHat" is the only marker for an empty slot. Any other text is tried as a class
                // name.
                if (hats[i2] != "NoHat")
                {
                    // An unqualified name is found only in the calling assembly or the core
                    // library. A name with no matching type skips the slot quietly.
                    var t = Type.GetType("HeroesOfHat.Entity.Hats." + hats[i2]);
                    if (t != null)
                    {
                        // The hat model is loaded from Models/ under the same name as the class,
                        // so both must exist.
                        Model m = level.Content.Load<Model>("Models/" + hats[i2]);
                        // The first public constructor is called with a model, the hero and the
                        // content manager, in that order.
                        ConstructorInfo ci = t.GetConstructors()[0];
                        // The hero is passed to the constructor and also assigned afterwards, so
                        // the hat has its owner set either way.
                        Hat hat = (Hat)ci.Invoke(new object[] { m, h, level.Content });
                        hat.Hero = h;
                        // The hat is stored at the same index as its slot, so hatCollection keeps
                        // the slot numbering.
                        h.hatCollection[i2] = hat;
                        // Slot 0 is made active here as it is filled. The second loop sets the
                        // active hat again from whichever slot is filled first.
                        if (i2 == 0)
                        {
                            h.activeHat = hat;
                            // Each filled slot gets the button that matches its position in the
                            // player's input layout.
                            h.hatCollection[i2].Button = h.owningPlayer.Input.Layout.Hat1;
                        }
                        else if (i2 == 1)
                        {
                            h.hatCollection[i2].Button = h.owningPlayer.Input.Layout.Hat2;
                        }
                        else if (i2 == 2)
                        {
                            h.hatCollection[i2].Button = h.owningPlayer.Input.Layout.Hat3;
                        }
                    }
                }
            }
            // The first filled slot becomes the active hat, and its movement, interaction and
            // control handlers replace the first handler in each chain. If all three slots are
            // empty, the hero's default handlers are used and no hat is active.
            for (i2 = 0; i2 < 3; i2++)
            {
                // The search goes in slot order, so slot 1 is chosen only when slot 0 holds no
                // hat.
                if (h.hatCollection[i2] != null)
                {
                    // Only the first node of each handler chain is replaced, and the rest of the
                    // chain is kept.
                    h.activeHat = h.hatCollection[i2];
                    h.MovementHandler.First.Value = h.hatCollection[i2].heroMovementHandler;
                    h.InteractionHandler.First.Value = h.hatCollection[i2].heroInteractionHandler;
                    h.ControlHandler.First.Value = h.hatCollection[i2].heroControlHandler;
                    break;
                }
                // This is reached only when none of the slots 0, 1 and 2 holds a hat, because the
                // break above leaves the loop as soon as one does.
                if (i2 == 2)
                {
                    // This step makes the hero's default handlers take the first place in all
                    // three chains.
                    h.activeHat = null;
                    h.MovementHandler.First.Value = h.defaultMovement;
                    h.InteractionHandler.First.Value = h.defaultInteraction;
                    h.ControlHandler.First.Value = h.defaultControl;
                }
            }
            // The billboard always shows the first player's icon, whatever the controlling
            // player's index is.
            h.InfoBillboard.SetBillboard(HeroAtlasRegion.P1_Icon, 1);
            // The billboard is made active only after its icon is set.
            h.InfoBillboard.IsActive = true;
            heroes.Add(h);
            // The hero is added to the world after every hat is attached and the handler chains
            // are set.
            level.WorldManager.AddEntity(h);

            // This replaces the level's hero list with a new list holding only this one hero.
            level.Heroes = heroes;
        }


    }
}
