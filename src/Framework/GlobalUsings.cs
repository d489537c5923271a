// The app framework's types are imported through RalvoRo.* in some files and NDVLab.* in others; each
// is defined once, in RalvoRo.*, and these aliases let both families name the same type.
global using IGlobalSetting = RalvoRo.LabFramework.IGlobalSetting;
global using IVLabCommon = RalvoRo.LabFramework.IVLabCommon;
global using ElementAssetLoader = RalvoRo.ElementAssetLoader;
global using static VLabGeneralAbility.LitComp.LitEngine;
global using LayerUtility = RalvoRo.LabFramework.LayerUtility;
