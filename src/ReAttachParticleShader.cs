using UnityEngine;

// シェーダー再アタッチ
public class ReAttachParticleShader : MonoBehaviour
{
}
