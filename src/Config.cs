/*
 * Abstract base class for the config types loaded from XML; it adds no members of its own.
 */
using UnityEngine;
using System.Xml.Serialization;

public abstract class Config : SerializableObject
{
}
