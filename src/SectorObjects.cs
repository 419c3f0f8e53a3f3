/*
 * Holds an ArrayList of objects, which the constructor creates empty.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class SectorObjects : MonoBehaviour
{
    public ArrayList objects;

    public SectorObjects()
    {
        this.objects = new ArrayList();
    }

    public void Main()
    {
    }

}
