/*
 * Declares ActionType, the kinds of scripted actions, and AnimCndType, the kinds of animation
 * condition to wait for. Neither enum sets explicit values, so each member's number comes from its
 * position.
 */
using UnityEngine;

public enum ActionType
{
	/// <summary>
	/// Members count up from 0, so PlayCameraOnce is 0 and SetMainMusic is 36. Inserting a member
	/// shifts every later value.
	/// </summary>
	PlayCameraOnce,
	PlayCameraLoop,
	SetText,
	SetOptionText,
	SendMessage,
	HideGuiText,
	PlayAnimationOnce,
	PlayAnimationLoop,
	LeftModelAnim,
	RightModelAnim,
	LeftModelOff,
	RightModelOff,
	FadeIn,
	FadeOut,
	HidePlayerMesh,
	RestorePlayerMesh,
	ActivateGameObject,
	DeactivateGameObject,
	ForceFinish,
	ShowInfNSupBars,
	HideInfNSupBars,
	TeleportPlayerHere,
	ActivateAnimCondition,
	ActivateAnimConditionAndWait,
	MovePlayerHere,
	LookHere,
	SetRandomOption,
	HideEnemiesMesh,
	ShowEnemiesMesh,
	ArtisticFadeIn,
	ArtisticFadeOut,
	BlockSkip,
	AllowSkip,
	InstantiateGob,
	SetMusic,
	SetBattleMusic,
	SetMainMusic
}

public enum AnimCndType//qué tipo de animación espero
{
	Bool,
	Int,
	ImproveSkill
}
