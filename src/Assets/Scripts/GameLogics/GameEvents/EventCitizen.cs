/*
 * Data carried when a citizen dies: type, identifiers, reward, crime score, killer and location.
 */
using UnityEngine;
using System;

public class EvntCitizenDead : GameEvent
{
    public Common.ECitizenType Type;

    public int SubTypeID;

    public int Identifier;

    //보상금
    public int Reward = 0;

    public int CrimeScore = 0;

    //가해자
    public GameObject Killer = null;

    public Vector3 Location = new Vector3();
}
