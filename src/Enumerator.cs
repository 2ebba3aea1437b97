/*
 * Declares shared enums for props, game modes, view items, scenes, colliders, dialogs, panel
 * opening, color channels and animation direction. They carry no behavior.
 */
using UnityEngine;
using UnityEngine.Networking;
using SimpleJson;
using CommonWorkFlow.SDKManager;

public enum PropType
{
    addheard,
    scattering,
    Spliting,
}

public enum GameModel
{
    /// <summary>
    /// UILevel is 0, so LevelBattle, H_Battle and C_Battle are 1, 2 and 3 when cast to int or
    /// serialized.
    /// </summary>
    UILevel = 0,
    LevelBattle,
    H_Battle,      // normal 
    C_Battle,      // time war
}

public enum ViewItemType                     // control prop view items 
{
    All = 0,
    ImageAndPic,
    PicAndnNum,
}

public enum SceneModel
{
    Level,
    Battle,    
}

public enum ColorValues
{
    R,
    G,
    B,
    A,
    Hue,
    Saturation,
    Value
}

public enum ColliderType
{
    Square,
    Wall,
    Prop
}

public enum ColliderSquareType
{
    Switch,
    Boom,
    Normal,
    fixation,
}

public enum DialogPanelType
{
    Consume,
    Normal,
}

public enum OpenPanelType
{
    Open_Mul,
    Open_Single,
    Open_Single_WithFunction,
    Open_NotDisable,
}

public enum mAnimationStatue
{
    PlayForward,
    PlayBack,
    Stop,
}
