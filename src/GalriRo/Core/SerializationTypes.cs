/*
 * Plain serializable structs that copy the float components of a Vector2, Vector3 or Quaternion so
 * these values can pass through a formatter; the V2, V3 and Q properties rebuild the Unity value
 * from the stored fields.
 */
using System;
using UnityEngine;

namespace GalriRo.Core
{
	[Serializable]
	public struct Vector2Serializer
	{
		public float x;
		public float y;
		
		public Vector2Serializer(Vector2 v2)
		{
			x = v2.x;
			y = v2.y;
		}
		
		public Vector2 V2
		{
			get {
				return new Vector2(x, y);
			}
		}
	}
	
	[Serializable]
	public struct Vector3Serializer
	{
		public float x;
		public float y;
		public float z;
		
		public Vector3Serializer(Vector3 v3)
		{
			x = v3.x;
			y = v3.y;
			z = v3.z;
		}
		
		public Vector3 V3
		{
			get {
				return new Vector3(x, y, z);
			}
		}
	}
	
	[Serializable]
	public struct QuaternionSerializer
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
			get {
				// Components are copied back unchanged, without normalizing.
				return new Quaternion(x, y, z, w);
			}
		}
	}
}
