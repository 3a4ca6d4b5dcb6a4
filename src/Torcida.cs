using UnityEngine;
using System.Collections.Generic;


    /*  
	 *  Descrição do funcionamento desse script.
	 *  
	 *	Esse script tem como função, ativar a animação da torcida em intervalos regulares.
	 * 
	 *  Esse script faz parte de um camera controler. a torcida faz parte da animação do único componente que precisamos
	 *  para executar esse CameraControler(Animator).
	 *  
	 *  
	 */
	public class Torcida : MonoBehaviour {
			
			/*Esse é um objetor do tipo animator, e aceita retorna tudo que está presente em dentro do nosso objeto CameraControler.
			 *
			 *Esse componente irá ser colocado em uma lista publica(_animacao), essa lista armazena controladores de animação.
			 */
		public List<Animator> _animacao;
			
			
			
			//Esse é um float, esse float vai ser o delay para que nossa cena se repita em intervalos regulares.
		public float DelayTorcida = 100;
			
			//Esse método irá reproduzir nossa torcida.
			[HideInInspector]
			public void PlayTorcida(){
				
				// Each call starts its own self-repeating chain, so two calls leave two
				// overlapping loops.
				TorcidaRandom();
			}
			
		
			
			
			/*Esse nosso método, tem como função ativar a animação destro da nossa lista _animacao,
			 *
			 *essa lista _animacao tem como padrão armazenar somente controladores das animações.
			 * 
			 */
			private void TorcidaRandom (){
			
			//Essa função faz com que nosso método seja repetido por tempo indeterminado.
			
			
			//Essa função ativa o que está dentro da nossa lista _animacao, é apenas dizemos que ele faz referência à um indíce específico da nossa lista.
			
			  _animacao[0].SetTrigger("AnimacaoVelvetra");
			  // The list must hold at least four animators; any beyond index 3 are never
			  // triggered.
			  _animacao[1].SetTrigger("AnimacaoVelvetra");
			  _animacao[2].SetTrigger("AnimacaoVelvetra");
			  _animacao[3].SetTrigger("AnimacaoVelvetra");
			    // Invoke is looked up by method name and reschedules this method every
			    // DelayTorcida seconds (100 by default) until CancelInvoke or destruction.
			    // Renaming the method breaks the loop.
			    Invoke("TorcidaRandom", DelayTorcida);
			
		} 
	}
