using UnityEngine;
using System;

/// <summary>
/// Reads the pointer every physics step and launches the jump named in jumpType. Setting canJump
/// requests a jump; Jump clears it once the Genie is in "Parado".
/// </summary>
public class Player : MonoBehaviour {

	/* Variaveis do tipo Publica 
	 * Servem apenas para serem utilizadas pelo Unity, como configurar a velocidade e atribuir o Animator
	 * Lebrar de deixa-las declaradas apenas com public, para aparecer na IDE 
	 */	
	 
	/* Variavel que atribui as animações do Genie no Unity */
	public Animator anim;
	/* Variaveis que irão guardar a posição e direção do Genie, para fazer o Genie andar a medida que o mouse seja clicado*/
    private Vector3 _direction;
    /// <summary>
    /// The pointer is projected 10 units along the camera ray, so _mouseWorldPosition lies at that
    /// depth in front of the camera.
    /// </summary>
    private float distance = 10.0f;  
	/* Variavel para controlar a velocidade da movimentação lateral do Genie*/
	public float speed;
	
	/* Para pegar a posição do mouse no espaço 3D */
	private Vector3 _mouseWorldPosition;	
	
	/* Boolean, que diz se o mouse em cima dele ou não */
	private bool _mouseOver;
	
	/* Timer para controlar a pressão do mouse */
	[HideInInspector]
	public float initialFingerTime;
	
	/* Variaveis para fazer o Genie pular, 
	 * canJump = Pode Pular ?
	 * timeFinger = velocidade do simbolo raio brilhando dentro do elemento pulo
	 * jumpType = que tipo/lado do pulo ele fez. (360graus são 8 pulos)  
	 */
	[HideInInspector]
	public bool canJump;
	
	public float timeFinger;
	
	/* Variaveis que servem para armazenar a direção que o Genie tem que pular
	 * Retorna o valor das variaveis do tipo string: Top, Down, Left, LeftTop, BotLeft, Right, TopRight, BotRight
	 * Esta variavel que controla qual tipo/lado de animação de pulo vai ser feita
	 */	
	[HideInInspector]
	public string jumpType;
	
	void Start(){	
		/*Atribui ao anim, todas as animações que estiverem no Genie*/
		anim = GetComponent<Animator> ();		
	}
	
	/// <summary>
	/// Runs at the physics rate because Jump applies rigidbody forces.
	/// </summary>
	void FixedUpdate(){
		/*Chama as funções que leem a posição do mouse e fazem o Genie pular */
		
		CastRayToWorld ();
		Jump ();
	}
	
	void MovePlayer(){				
        // While a jump is pending, lateral walking is suppressed.
        if(canJump == true) return;		
		if(anim.GetCurrentAnimatorStateInfo(0).IsName("Parado") || anim.GetCurrentAnimatorStateInfo(0).IsName("CorreDireita") || anim.GetCurrentAnimatorStateInfo(0).IsName("CorreEsquerda")){
			if (Input.GetMouseButton (0)) {
				if (!_mouseOver) {
					// A press inside the collider's horizontal span stops the Genie, so it does
					// not jitter back and forth under the pointer.
					if(_mouseWorldPosition.x > collider.bounds.min.x && _mouseWorldPosition.x < collider.bounds.max.x) {						
						_direction = Vector3.zero;   
                    } else {
						
						if(_mouseWorldPosition.x > transform.position.x){
							_direction = new Vector3(1f, 0f, 0f);
						} else {
							_direction = new Vector3(-1f, 0f, 0f);
						}
					}
				} else {
					_direction = Vector3.zero;
				}
				
			} else {
				_direction = Vector3.zero;
			}
		} else {
			_direction = Vector3.zero;
		}
		
		// _direction is a unit vector or zero, so the Genie moves speed units per second or stands
		// still.
		transform.Translate(_direction * (speed * Time.deltaTime));				
	}
	
	/// <summary>
	/// Forces are sums of the base values. For example, TopRight pushes (300, 300), Right (500,
	/// 150) and BotRight (300, 150). The left jumps mirror x, and Top is (0, 300). Down only plays
	/// an animation and adds no force.
	/// </summary>
	void Jump(){
		float minJump = 100.0f;	
		float maxVerticalJump = 200.0f;
		float rightDiagonalJump = 200.0f;
		float sideJump = 400.0f;
		
		if(canJump == false) return;
		
		// Outside "Parado", canJump stays true and the request waits for a later physics step.
		if(anim.GetCurrentAnimatorStateInfo(0).IsName("Parado")){
			if(jumpType == "Top"){		
                if (anim.GetCurrentAnimatorStateInfo(0).IsName("Acima") == false)
                {
                    // jumpType is cleared before the trigger so the same jump is not fired twice.
                    jumpType = string.Empty; 		                    					
				    anim.SetTrigger("Acima");					
				    // Zeroing the vertical speed first gives the same jump height whether the
				    // Genie was rising or falling.
				    ZeroVerticalSpeed();
				    rigidbody.AddForce(Vector3.up * (maxVerticalJump + minJump));
                }
			}else if(jumpType == "Down"){
				if(anim.GetCurrentAnimatorStateInfo(0).IsName("Baixo") == false){
                    jumpType = string.Empty; 				
					anim.SetTrigger("Baixo");										
				}
				
			} else if (jumpType == "TopRight"){				
				if(anim.GetCurrentAnimatorStateInfo(0).IsName("PulaDireitoTop") == false){					
                    jumpType = string.Empty; 
					ZeroVerticalSpeed();
					anim.SetTrigger("PulaDireitoTop");
					rigidbody.AddForce(new Vector3(minJump + rightDiagonalJump, minJump + maxVerticalJump, 0f));
				}
				
			} else if (jumpType == "Right"){				
				if(anim.GetCurrentAnimatorStateInfo(0).IsName("PulaDireitoMid") == false){
                    jumpType = string.Empty;
					ZeroVerticalSpeed();
					anim.SetTrigger("PulaDireitoMid");
					rigidbody.AddForce(new Vector3(minJump + sideJump, minJump + 50.0f, 0f));
				}
			} else if (jumpType == "BotRight"){				
				if(anim.GetCurrentAnimatorStateInfo(0).IsName("PulaDireitoBot") == false){
                    jumpType = string.Empty;
					ZeroVerticalSpeed();
					anim.SetTrigger("PulaDireitoBot");
					rigidbody.AddForce(new Vector3(minJump + rightDiagonalJump, minJump + 50.0f, 0f));
				}
            }else if(jumpType == "LeftTop"){				
				if(anim.GetCurrentAnimatorStateInfo(0).IsName("PulaEsquerdaTop") == false){
                    jumpType = string.Empty;
					ZeroVerticalSpeed();
					anim.SetTrigger("PulaEsquerdaTop");
					rigidbody.AddForce(new Vector3(- (minJump + rightDiagonalJump), minJump + maxVerticalJump, 0f));
				}
				
			} else if (jumpType == "Left"){				
				if(anim.GetCurrentAnimatorStateInfo(0).IsName("PulaEsquerdaMid") == false){
                    jumpType = string.Empty;
					ZeroVerticalSpeed();
					anim.SetTrigger("PulaEsquerdaMid");
					rigidbody.AddForce(new Vector3(- (minJump + sideJump), minJump + 50.0f, 0f));
				}
			} else if (jumpType == "BotLeft"){				
				if(anim.GetCurrentAnimatorStateInfo(0).IsName("PulaEsquerdaBot") == false) {
                    jumpType = string.Empty;
					ZeroVerticalSpeed();
					anim.SetTrigger("PulaEsquerdaBot");
					rigidbody.AddForce(new Vector3(- (minJump + rightDiagonalJump), minJump + 50.0f, 0f));
				}
			}
			
			// canJump is cleared even when jumpType matched nothing, so an empty or unknown type
			// discards the request.
			canJump = false;	
		}	
	}
	
    private void ZeroVerticalSpeed()
    {
        rigidbody.velocity = new Vector3(rigidbody.velocity.x, 0f, rigidbody.velocity.z);
    }

    void CastRayToWorld(){
		Ray vRayMouseToWorld = Camera.main.ScreenPointToRay (Input.mousePosition);
		_mouseWorldPosition = vRayMouseToWorld.origin + (vRayMouseToWorld.direction * distance);
	}	
	
	void OnMouseOver(){		
		_mouseOver = true;
	}
	
	void OnMouseExit(){
		_mouseOver = false;
		// Leaving the Genie marks the start time for the press timer.
		initialFingerTime = Time.timeSinceLevelLoad;		
	}
}
