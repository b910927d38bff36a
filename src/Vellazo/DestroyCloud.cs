using UnityEngine;
namespace Vellazo{
/*
 * Clase encargada de Destruir las nubes cuando se salen de la pantalla de visualizacion
 * */
	public class DestroyCloud : MonoBehaviour {
	
		void OnTriggerExit2D(Collider2D other) {
			if(other.gameObject.layer == 9){
				Destroy(other.gameObject);				
			}
		
		}
	}
}
