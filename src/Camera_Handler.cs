using UnityEngine;

/// <summary>
/// Orbits the camera from mouse input and trails the player at an offset.
/// </summary>
public class Camera_Handler : MonoBehaviour
{
  
    public float sensX;

    public float sensY;

    public Vector3 cameraOffset; // Offset da câmera em relação ao jogador

    public Transform CameraOrientation; // Rotação da câmera

    public Transform player; // Objeto do jogador

    private float rotateX; // Variável para controlar a rotação vertical

    private float rotateY; // Variável para controlar a rotação horizontal

    // Update é chamado uma vez por frame
    void Update()
    {
        // Captura o movimento do mouse
        float mouseX = Input.GetAxisRaw("Mouse X") * Time.deltaTime * sensX;
        // Scaling by deltaTime keeps the turn amount tied to time rather than to frame rate.
        float mouseY = Input.GetAxisRaw("Mouse Y") * Time.deltaTime * sensY;

        // Atualiza a rotação horizontal e vertical
        rotateY += mouseX;
        // Subtracting makes moving the mouse up tilt the camera up, since positive pitch looks
        // down.
        rotateX -= mouseY; // Invertido pois o movimento do mouse para cima é -1

        // Limita a rotação vertical para não passar de um certo ponto
        rotateX = Mathf.Clamp(rotateX, -90f, 90f);

        // Rotaciona a câmera
        transform.rotation = Quaternion.Euler(rotateX, rotateY, 0);

        // Roda a orientação para a mesma rotação horizontal da câmera
        CameraOrientation.rotation = Quaternion.Euler(0, rotateY, 0);

        // Mantém a posição da câmera atrás do jogador com o offset
        Vector3 targetPosition = player.position + player.TransformDirection(cameraOffset);
        // Lerp factor deltaTime * 5 closes roughly 5% of the gap per frame at 100 fps, so the
        // camera eases in rather than snapping.
        transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * 5); // Move suavemente
    }
}
