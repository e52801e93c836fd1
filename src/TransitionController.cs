using UnityEngine;

/// <summary>
/// Plays the "In" and "Out" triggers on this object's Animator from the A and S keys.
/// </summary>
public class TransitionController : MonoBehaviour
{
    private Animator animator;

    void Start()
    {
        animator = GetComponent<Animator>(); // Pega o componente Animator do canvas
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.A)) // Exemplo para iniciar a transição
        {
            animator.SetTrigger("In"); // Define o gatilho para a animação de transição
        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            animator.SetTrigger("Out");
        }
    }
}
