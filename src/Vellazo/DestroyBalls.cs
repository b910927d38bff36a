using UnityEngine;

/*
 * permite destruir la bola que sale por el paranel frente para no dejarla que salga en la escena
 * */
namespace Vellazo {
	public class DestroyBalls : MonoBehaviour {

		void OnTriggerEnter2D(Collider2D other) {
			//destruye la bola si el collider actual es un ball blocker
			if(other.gameObject.layer == 12){
				Destroy(other.gameObject);				
			}
			
		}

	}
}
