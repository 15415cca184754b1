/*
 * Describes the binary save: progress counters, the owned cars and trailers, the field states, and
 * car positions and rotations. Vector3 and Quaternion are copied into plain serializable classes,
 * one float per component, and rebuilt through V3 and Q when read. A round trip therefore keeps
 * the same x, y, z and w values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Everything the binary save holds, in plain serializable fields.
/// </summary>
[Serializable]
public class GameData
{
	public int playerLevel;
	public int missionLevel;
	public int highestLevel;
	public int steeringType;
	public int tutorialCompleted;
	public int tutorialCompletedLogging;
	public int tutorialCompletedTow;
	public int menuSteeringChoose;
	public PlayerCar[] cars;
	public PlayerTrailer[] trailers;
	public int currentCar;
	public List<FieldInformation> fields;
	public Vector3Serializer[] carPositions;
	public QuaternionSerializer[] carRotations;
}

[Serializable]
public class Vector3Serializer
{
	public float x;
	public float y;
	public float z;

	public Vector3Serializer(Vector3 v)
	{
		x = v.x;
		y = v.y;
		z = v.z;
	}

	public Vector3 V3
	{
		get { return new Vector3(x, y, z); }
	}
}

[Serializable]
public class QuaternionSerializer
{
	public float x;
	public float y;
	public float z;
	public float w;

	public QuaternionSerializer(Quaternion q)
	{
		x = q.x;
		y = q.y;
		z = q.z;
		w = q.w;
	}

	public Quaternion Q
	{
		get { return new Quaternion(x, y, z, w); }
	}
}
