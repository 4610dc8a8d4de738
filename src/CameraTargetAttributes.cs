/*
 * Holds camera-follow settings as public fields on the object it is attached to, with constructor
 * defaults that the inspector can override.
 */
using System;
using UnityEngine;

[Serializable]
public class CameraTargetAttributes : MonoBehaviour
{
    public float heightOffset;
    
    public float distanceModifier;
    
    public float lookAheadDistance;
    
    public float velocityLookAhead;
    
    public Vector2 maxLookAhead;
    
    public bool fastMoveBlur;
    
    public CameraTargetAttributes()
    {
        this.heightOffset = 3f;
        this.distanceModifier = 1;
        this.lookAheadDistance = 2f;
        this.velocityLookAhead = 0.3f;
        this.maxLookAhead = new UnityEngine.Vector2(15f, 0);
    }
}
