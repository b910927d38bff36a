using UnityEngine;

namespace Vellazo{
	public class DestroyEffectBalls : MonoBehaviour {
	
		// Use this for initialization
		void Start () {
			//destruimos el efecto luego de 0.6 segundos
			Invoke("DestroyEffectBall", 0.6f);
		}
		
		void DestroyEffectBall(){
			Destroy(gameObject);
		}
	}
}
