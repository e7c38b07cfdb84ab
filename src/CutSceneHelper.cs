/*
 * Builds a cutscene from GlobalCutsceneSettings by decoding semicolon-separated strings: one picks
 * the transform the scene is centred on, one picks which object carries the camera, and each
 * object setting lists its own actions. GetAllCutsceneActions first resolves every object setting
 * to an ICutSceneObject, spawning pooled enemies and moving the player and enemies relative to the
 * scene center. Only then does it parse actions, so a shot action can target any resolved object.
 * CutSceneIsAvailaible is a precheck that the named scene objects exist. Enum names are read with
 * Enum.Parse, so an unknown name throws rather than being skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;


public class CutSceneHelper {

    #region Public Members

    /// <summary>
    /// Reads sceneCenterParameters such as "SceneObject;&lt;object name&gt;;&lt;child name&gt;" or
    /// "PlayerNode;Objective;&lt;objective type&gt;", and returns null when the named scene object
    /// is missing or no node can be found.
    /// </summary>
    public static Transform GetCutSceneCenter(GlobalCutsceneSettings settings) {
        
        var parameters = settings.sceneCenterParameters.Split(";".ToCharArray());

        var type = (CutSceneCenterType)Enum.Parse(typeof(CutSceneCenterType), parameters[0]);

        // Inactive objects under the level are included, so a disabled scene object can still
        // serve as the center.
        var find_object = Level.Instance.transform.GetComponentsInChildren<CutSceneObject>(true).ToList(); 

        switch (type) {
            case CutSceneCenterType.SceneObject: {

                var so = find_object.Find(obj => obj.name == parameters[1]);
                if (so != null) {

                    return so.transform.FindChildTransform(parameters[2]); 
                }

                break;
            }
            case CutSceneCenterType.PlayerNode: {

                var node_type = (PlayerNodeCutSceneCenter)Enum.Parse(typeof(PlayerNodeCutSceneCenter), parameters[1]);

                var tr_beh = GameplayController.PlayerController.Protagonist.travelingBehaviour;

                PlayerNode n = null;

                switch (node_type) {
                    case PlayerNodeCutSceneCenter.Target:
                        n = tr_beh.TargetNode as PlayerNode;
                        break;
                    case PlayerNodeCutSceneCenter.Current:
                        n = tr_beh.CurrentNode as PlayerNode;
                        break;
                    case PlayerNodeCutSceneCenter.Objective:
                        // Objective looks in the current room for the first active objective node
                        // of the requested type, then for any finish node that is not a door, and
                        // only then falls back to the traveling target node. A found objective or
                        // finish node is returned directly and skips the door handling below.
                        var objectiveNodeType = (PlayerNode.ObjectiveType)Enum.Parse(typeof(PlayerNode.ObjectiveType), parameters[2]);
                        var obj_nodes = new List<PlayerNode>(GameplayController.CurrentRoom.GetComponentsInChildren<PlayerNode>(true));
                        var closest_obj_node = obj_nodes.Find(delegate(PlayerNode node) {
                            return node.gameObject.activeSelf && node.Type == PlayerNode.NodeType.Objective && node.NodeObjectiveType == objectiveNodeType;
                        });
                        if (closest_obj_node == null) {
                            closest_obj_node = obj_nodes.Find(node => node.Type == PlayerNode.NodeType.Finish && node.IsDoorNode == false);
                        }

                        if (closest_obj_node == null) {
                            n = tr_beh.TargetNode as PlayerNode; 
                        } else {
                            return closest_obj_node.transform;
                        }
                        break;
                } // node_type switch

                // When the chosen node is a door and the door is already open, the center moves
                // through the door along first links: it takes the first linked node, then keeps
                // following first links while the node is transitional. For example, door ->
                // transitional -> room node ends on the room node.
                if (n != null && n.IsDoorNode == true && n.Links.Count > 0) {
                    
                    var doorBehav = GameplayController.PlayerController.Protagonist.nodeArrivalBehaviour;
                    if (doorBehav.isDoorOpened) {

                        n = n.Links[0].LinkedNode as PlayerNode;
                        while (n.IsTransitional == true && n.Links.Count > 0) {

                            n = n.Links[0].LinkedNode as PlayerNode;
                        }
                    }
                }

                return (n == null ? null : n.transform);
            }
        } // switch
        
        return null;
    } // GetCutSceneCenter()

    /// <summary>
    /// cameraParameters gives the camera owner type, then a scene object name for SceneObject or an
    /// index for Enemy, followed by the camera dummy and look-at child names. The Player form omits
    /// the owner, so its dummy names sit one index earlier. If no owner is found, the controller is
    /// left unchanged.
    /// </summary>
    public static void SetCutSceneCamera(GlobalCutsceneSettings settings, CutsceneCameraController controller, List<ICutSceneObject> cutsceneObjects) {
        
        var parameters = settings.cameraParameters.Split(";".ToCharArray());

        var type = (CutSceneControllingCameraType)Enum.Parse(typeof(CutSceneControllingCameraType), parameters[0]);

        GameObject camera_parent = null;
        string camera_dummy = string.Empty;
        string lookAt = string.Empty;

        switch (type) {
            case CutSceneControllingCameraType.SceneObject: {
                    
                    camera_parent = GameObject.Find(parameters[1]);
                    camera_dummy = parameters[2];
                    lookAt = parameters[3];
                    break;
                }
            case CutSceneControllingCameraType.Enemy:
                {
                    var enemy_num = int.Parse(parameters[1]);
                    // Enemies are counted in the order of cutsceneObjects, so index 1 is the
                    // second object carrying a BaseAIUnit; an index past the end yields no camera
                    // owner.
                    var enemies = cutsceneObjects.FindAll(co => co is CutSceneObject && (co as CutSceneObject).GetComponent<BaseAIUnit>() != null);

                    camera_parent = (enemy_num >= enemies.Count ? null : (enemies[enemy_num] as CutSceneObject).gameObject);
                    camera_dummy = parameters[2];
                    lookAt = parameters[3];
                } break;
            default: {
                    
                    camera_parent = GameplayController.PlayerController.Protagonist.gameObject;
                    camera_dummy = parameters[1];
                    lookAt = parameters[2];
                    break;
                }
        }

        if (camera_parent != null) {

            controller.SetCameraDummy(camera_parent.transform.FindChildTransform(camera_dummy), camera_parent.transform.FindChildTransform(lookAt));
        }
    } // SetCutSceneCamera()

    /// <summary>
    /// Only SceneObject entries are checked, by exact name and including inactive objects; player,
    /// enemy and spawned entries never make the cutscene unavailable.
    /// </summary>
    public static bool CutSceneIsAvailaible(GlobalCutsceneSettings settings) {

        var find_object = Level.Instance.transform.GetComponentsInChildren<CutSceneObject>(true).ToList();

        foreach (var sets in settings.cutsceneObjectsSettings) {
            
            if (sets.objectType == GlobalCutsceneSettings.ObjectType.SceneObject) {
                
                var obj = find_object.Find(o => string.Equals(o.name, sets.objectName));
                if (obj == null) {
                    
                    return false;
                }
            }
        }

        return true;
    } // CutSceneIsAvailaible()

    /// <summary>
    /// Returns the actions of every resolved object, in object order and then in the order listed
    /// in each object's settings. The resolved objects come back through cutscene_objects with
    /// their settings attached. A setting whose object cannot be resolved is dropped silently,
    /// together with its actions.
    /// </summary>
    public static List<ICutSceneAction> GetAllCutsceneActions(GlobalCutsceneSettings settings, Transform sceneCenter, out List<ICutSceneObject> cutscene_objects) {
        
        var result = new List<ICutSceneAction>();

        var find_object = Level.Instance.transform.GetComponentsInChildren<CutSceneObject>(true).ToList();

        cutscene_objects = new List<ICutSceneObject>();

        Transform obj_trans = null;

        foreach (var sets in settings.cutsceneObjectsSettings) {
            
            ICutSceneObject obj = null;
            // Reset for each entry so a transform from an earlier player or enemy is not moved
            // again; scene and spawned objects leave it null and keep their own placement.
            obj_trans = null;

            switch (sets.objectType) {
                
                case GlobalCutsceneSettings.ObjectType.Player: {
                    
                    var player = GameplayController.PlayerController.Protagonist;
                    obj = player.cutSceneObject;
                    obj_trans = player.transform;

                    break;
                }

                case GlobalCutsceneSettings.ObjectType.Enemy: {

                    // objectName for an enemy is "<level>;<class>;<class>...". With level 0 or
                    // less the first class is always tried; otherwise a class is picked at random
                    // from index 1 to the last, since Random.Range with ints excludes its upper
                    // bound. A class that gives no unit reference or no usable unit is removed and
                    // the loop tries again. The loop ends with no enemy once only the level entry
                    // remains.
                    var names = sets.objectName.Split(";".ToCharArray()).ToList();

                    var enemy_lvl_num = int.Parse(names[0]);

                    while (obj == null && names.Count > 1) {

                        var needed_enemy_class = names[enemy_lvl_num <= 0 ? 1 : UnityEngine.Random.Range(1, names.Count)];
                        var unit_ref = GetEnemyIdByClass(needed_enemy_class);
                        if (unit_ref == null) {

                            names.Remove(needed_enemy_class);

                            continue;
                        }

                        var unit = Level.Instance.UnitsPool.GetUnit(unit_ref.id);
                        // A pooled unit that is not an AI unit, or has no cutscene object, is
                        // handed back to the pool before its class is dropped.
                        if (unit is BaseAIUnit == false || (unit as BaseAIUnit).cutSceneObject == null) {
                            
                            Level.Instance.UnitsPool.ReturnUnit(unit);

                            names.Remove(needed_enemy_class);

                            continue;

                        } 

                        // The spawned enemy is put in the current room and, if it is placeable, on
                        // the first EnemyNode found in the scene, then activated;
                        // PlaceUnderSceneCenter below then overrides its position.
                        var enemy_node = UnityEngine.Object.FindObjectOfType<EnemyNode>();
                            
                        unit.roomBehaviour.SetRoom(GameplayController.CurrentRoom);

                        if (unit is IActorPlaceable) {

                            (unit as IActorPlaceable).placingBehaviour.PlaceOnNode(enemy_node);
                        }

                        unit.Activate();

                        obj = (unit as BaseAIUnit).cutSceneObject;
                        obj_trans = unit.transform;
                    }
                    
                    break;
                }
                case GlobalCutsceneSettings.ObjectType.SceneObject: {
                    
                    obj = find_object.Find(o => string.Equals(o.name, sets.objectName));

                    break;
                }

                case GlobalCutsceneSettings.ObjectType.SpawnedObject:{

                    // Unlike scene objects, spawned objects are matched by substring: the first
                    // object whose name contains objectName wins, so "crate" matches "crate_01".
                    obj = find_object.Find(o => o.name.Contains(sets.objectName));

                    break;
                }
            }

            if (obj_trans != null) {

                PlaceUnderSceneCenter(obj_trans, sceneCenter, sets.objectOffset, sets.objectEulerAngles);
            }

            if (obj != null) {

                obj.settings = sets;
                cutscene_objects.Add(obj);
            }       
        }

        // Actions are built only after all objects are resolved, so a Shot action can look up any
        // object of the cutscene by its settings id.
        foreach (var obj in cutscene_objects) {
            
            foreach (var actionFromString in obj.settings.actions) {

                ICutSceneAction action = null;

                var parameters = actionFromString.Split(";".ToCharArray());

                if (parameters.Length > 0) {

                    // The first part must be an ActionType name; otherwise Enum.Parse throws out
                    // of this method and no action list is returned.
                    var type = (ActionType)Enum.Parse(typeof(ActionType), parameters[0]);
                    switch (type) {

                        case ActionType.Shot: {

                            action = new MakeShotCutSceneAction(obj, parameters, cutscene_objects);
                            break;
                        }
                        case ActionType.PlayAnimation: {

                            action = new PlayAnimationCutSceneAction(obj, parameters, obj.settings.clips);
                            break;
                        }
                        case ActionType.PlaceToDummy: {

                            action = new PlaceOnDummyCutSceneAction(obj, parameters, settings.additionalObjects);
                            break;
                        }
                        case ActionType.HideAllUnderDummy: {

                            action = new HideUnderDummyCutSceneAction(obj, parameters);
                            break;
                        }
                        case ActionType.PlaySoundOnDummy: {

                            action = new PlaySoundOnDummyCutSceneAction(obj, parameters);
                            break;
                        }
                        case ActionType.DropFromDummy: {

                            action = new DropAllFromDummyCutSceneAction(obj, parameters);
                            break;
                        }
                    }
                }

                if (action != null) {

                    result.Add(action);
                }
            }    
        }

        return result;
    } // GetAllCutsceneActions()

    /// <summary>
    /// Offsets are in the center's local axes: x to its right, y up and z forward. When the center
    /// is a PlayerNode, its camera shifts are added, so CameraForwardShift 2 and offset.z 1 place
    /// the object 3 units ahead. The object then faces the center's forward and is turned by
    /// objectEulerAngles in its own space.
    /// </summary>
    public static void PlaceUnderSceneCenter(Transform cutsceneObject, Transform sceneCenter, Vector3 objectOffset, Vector3 objectEulerAngles) {
        
        var pn = sceneCenter.GetComponent<PlayerNode>();
        if (pn != null) {

            cutsceneObject.position = pn.transform.position + pn.transform.forward * (pn.CameraForwardShift + objectOffset.z) + pn.transform.right * (pn.CameraHorizontalShift + objectOffset.x) + pn.transform.up * objectOffset.y;
            cutsceneObject.forward = pn.transform.forward; 
            cutsceneObject.Rotate(objectEulerAngles);
        } else {

            cutsceneObject.position = sceneCenter.transform.position + sceneCenter.transform.forward * objectOffset.z + sceneCenter.transform.right * objectOffset.x + sceneCenter.transform.up * objectOffset.y;
            cutsceneObject.forward = sceneCenter.transform.forward; 
            cutsceneObject.Rotate(objectEulerAngles);
        }
    }

    #endregion

    #region Nested Types

    public enum CutSceneCenterType {

        PlayerNode,
        SceneObject,
    } // CutSceneCenterType

    public enum PlayerNodeCutSceneCenter {

        Target,
        Current,
        Objective,
    } // PlayerNodeCutSceneCenter

    public enum ActionType {
        Shot,
        PlayAnimation,
        PlaceToDummy,
        HideAllUnderDummy,
        PlaySoundOnDummy,
        DropFromDummy,
    } // ActionType

    public enum CutSceneControllingCameraType {

        Player,
        SceneObject,
        Enemy,
    } // CutSceneControllingCameraType

    #endregion

    #region Private Functions

    /// <summary>
    /// Maps an enemy class name to a unit reference. "boss" uses the mission's first boss mind.
    /// "sniper_boss_pvp" uses the PvP boss data, or a fixed reference when there is no mission or
    /// no PvP data. Any other class looks first for a unit of that class at the mission's AI enemy
    /// level, then at any level, and returns null when nothing matches.
    /// </summary>
    private static Zenmetor.ContractKiller3.Model.DefensiveUnitRef GetEnemyIdByClass(string enemyClass) {

        var result = default(Zenmetor.ContractKiller3.Model.DefensiveUnitRef);
        switch (enemyClass) {
            case ("boss"): 
                if (Zenmetor.ContractKiller3.PrototypeGame.Mission.Ref.boss_mind_ids != null &&
                    Zenmetor.ContractKiller3.PrototypeGame.Mission.Ref.boss_mind_ids.Count > 0 ) {

                        return Env.play.reference.Get<Zenmetor.ContractKiller3.Model.DefensiveUnitRef>(Zenmetor.ContractKiller3.PrototypeGame.Mission.Ref.boss_minds[0]);
                 }

                return null;

            case ("sniper_boss_pvp"):
                // The case when we ask enemy class but has no mission
                if(Zenmetor.ContractKiller3.PrototypeGame.Mission == null || Zenmetor.ContractKiller3.PrototypeGame.Mission.pvpBossData == null) {
                    return Env.play.reference.Get<Zenmetor.ContractKiller3.Model.DefensiveUnitRef>((Zenmetor.StringInterning.InternedString)"boss_pvp_sniper_1");
                }

                if(Zenmetor.ContractKiller3.PrototypeGame.Mission.pvpBossData == null || Zenmetor.ContractKiller3.PrototypeGame.Mission.pvpBossData.boss_minds.Length == 0) {
                    return null;
                }

                return Env.play.reference.Get<Zenmetor.ContractKiller3.Model.DefensiveUnitRef>(Zenmetor.ContractKiller3.PrototypeGame.Mission.pvpBossData.boss_minds[0]);

            default:
                int enemyLevel = Zenmetor.ContractKiller3.PrototypeGame.Mission.GetEnemyLevel(UpgradableType.ai);
                result = Env.play.reference.GetAll<Zenmetor.ContractKiller3.Model.DefensiveUnitRef>().Find(delegate(Zenmetor.ContractKiller3.Model.DefensiveUnitRef u) {
                    return u.level == enemyLevel && enemyClass.Equals(u.template_ref.enemyClass);
                });

                if (result == null) {
                    
                    result = Env.play.reference.GetAll<Zenmetor.ContractKiller3.Model.DefensiveUnitRef>().Find(delegate (Zenmetor.ContractKiller3.Model.DefensiveUnitRef u) {
                        return enemyClass.Equals(u.template_ref.enemyClass);
                    });
                }

                return result;
        }
    }

    #endregion
} // CutSceneHelper
