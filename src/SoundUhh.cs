using UnityEngine;

	public class SoundUhh : MonoBehaviour {
		private bool _playJustOneShot=false;
		
		//A variável publica responsável por chamar o arquivo de audio do uhh 
		public AudioClip _UhhSound;
		
		//Toca o som do uhh apenas uma vez, no primeiro contato.
		 private void OnTriggerEnter(Collider other){
			// The flag is never reset, so this object plays the sound only for the first trigger
			// entry in its lifetime.
			if(_playJustOneShot == false){
				_playJustOneShot = true;
				audio.PlayOneShot(_UhhSound);
			}
		}
	}
