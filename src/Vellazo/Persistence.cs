/*
 * escribiremos (o serializar en termino informatico), 
 * para convertir un objeto en una cadena de bytes de la misma secuencia
 * que los bytes del objeto original en el momento en que fue serializado. 
 * El objeto serializado se puede deserializar en otro sistema de distintos porque contiene toda la
 * información acerca del tipo de sus de datos y la estructura.
 * */

using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using System.IO;
using System;

namespace Vellazo {
	public class Persistence : MonoBehaviour { //use MonoBehaviour for testing purpuse
		
		protected static string GetFileName(string objectName) {
			// Usually you'll want to use a better folder than "temp", like SD card folder, Android assets folder, depends in which platform you're running your project.
			// Checkout http://docs.unity3d.com/Documentation/ScriptReference/Application-temporaryCachePath.html
			// Be aware that the folder may also disappear without warning if the device is out of space.
			return Application.temporaryCachePath + "/" + objectName + ".dat"; 
		}
		
		public static bool SaveToDisk(object obj, string objectName) {
			try {
				string fileName = GetFileName(objectName);
				using (FileStream file = new FileStream(fileName, FileMode.Create)) {
					BinaryFormatter bf = new BinaryFormatter();
					bf.Serialize(file, obj);
					file.Flush();
					file.Close();
					return true;
				}
			} catch (Exception e) {
				Debug.Log("SaveToDisk Exception: " + e);
			}		
			return false;
		}
		
		public static object LoadFromDisk(string objectName) {
			try {
				BinaryFormatter bf = new BinaryFormatter();
				string fileName = GetFileName(objectName);
				using (FileStream file = new FileStream(fileName, FileMode.Open)) {
					return bf.Deserialize(file);
				}
				
			} catch (Exception e) {
				Debug.Log("LoadFromDisk Exception: " + e);
			}
			return null;
		}
		
		public static string SerializeObject(object o)
		{
			try
			{
				if (!o.GetType().IsSerializable)
				{
					return null;
				}
				using (MemoryStream memStream = new MemoryStream())
				{
					BinaryFormatter formatter = new BinaryFormatter();
					formatter.Serialize(memStream, o);
					return System.Convert.ToBase64String(memStream.ToArray());
				}
			}
			catch (Exception e)
			{
				Debug.Log("SerializeObject Exception: " + e);
			}
			
			return null;
		}
		
		public static object DeserializeObject(string str)
		{
			try
			{
				byte[] bytes = System.Convert.FromBase64String(str);
				
				using (MemoryStream memStream = new MemoryStream(bytes))
				{
					BinaryFormatter formatter = new BinaryFormatter();
					return formatter.Deserialize(memStream);
				}
			}
			catch (Exception e)
			{
				Debug.Log("DeserializeObject Exception: " + e);
			}
			return null;
		}
		
		public static bool DeleteFromDisk(string fileName) {
			Debug.Log (fileName);
			try {		
				File.Delete(GetFileName(fileName));			
				return true;
			} catch (Exception e) {
				Debug.Log("LoadFromDisk Exception: " + e);
			}
			return false;
		}
	}
}
