/*
 * Puts one of several textures on every material of this object's renderer, and picks one at
 * random on Awake when isAutoChange is set. Dissolve switches all materials to
 * GameManager.dissolveShader, sets its noise, color and glow values, and starts a coroutine that
 * steps _DissolveAmount from 1 down to 0. Undissolve steps it back from 0 to 1 on the shaders
 * already in place.
 */
using MEC;
using System.Collections.Generic;
using UnityEngine;

public class SkinChanger : MonoBehaviour
{
    public bool isAutoChange = false;

    public Texture2D[] m_Textures;
    public Texture2D noiseTexture;
    Renderer m_Renderer;

    private Color dissolveColor = Color.red;
    [Range(0, 10)]
    private float dissolveThickness = 3.0f;
    bool isDissolving;
    float m_fTime_Dissolve;

    float startValue;
    float endValue;

    float tilingX = 1f;
    float tilingY = 1f;

    void Awake()
    {
        m_Renderer = GetComponent<Renderer>();

        if (isAutoChange && m_Textures.Length > 0)
        {
            int m_iSeedNum = UnityEngine.Random.Range(0, m_Textures.Length);
            Change_Skin(m_iSeedNum);
        }
    }
    public void Change_Skin(int seedNum)
    {
        // Renderer.materials gives this renderer's own material instances, so the texture change
        // does not alter the shared material assets.
        for (int i = 0; i < m_Renderer.materials.Length; ++i)
        {
            m_Renderer.materials[i].SetTexture("_MainTex", m_Textures[seedNum]);
        }
        // In auto mode the array is dropped after the first apply, so Change_Skin can be called
        // only once in that mode.
        if (isAutoChange) m_Textures = null;
    }

    IEnumerator<float> Do_Dissolve()
    {
        while (isDissolving)
        {
            // Time advances by 0.03 every 0.1 seconds, so a full run takes about 34 ticks, roughly
            // 3.4 seconds.
            if (m_fTime_Dissolve < 1)
            {
                for (int i = 0; i < m_Renderer.materials.Length; ++i)
                {
                    m_Renderer.materials[i].SetFloat("_DissolveAmount", Mathf.Lerp(startValue, endValue, m_fTime_Dissolve));
                }
                m_fTime_Dissolve += 0.03f;
            }
            else
            {
                isDissolving = false;
                break;
            }
            yield return Timing.WaitForSeconds(0.1f);
        }
    }

    public void Dissolve()
    {
        ReplaceShaders();

        m_fTime_Dissolve = 0;
        startValue = 1f;
        endValue = 0f;
        isDissolving = true;
        Timing.RunCoroutine(Do_Dissolve());
    }

    /// <summary>
    /// Leaves the shaders as they are, so it relies on an earlier Dissolve or ReplaceShaders call.
    /// </summary>
    public void Undissolve()
    {
        m_fTime_Dissolve = 0;
        startValue = 0f;
        endValue = 1f;
        isDissolving = true;
        Timing.RunCoroutine(Do_Dissolve());
    }

    public void ReplaceShaders()
    {
        for (int i = 0; i < m_Renderer.materials.Length; ++i)
        {
            m_Renderer.materials[i].shader = GameManager.dissolveShader;
            m_Renderer.materials[i].SetTexture("_Noise", noiseTexture);
            m_Renderer.materials[i].SetColor("_DissolveColor", dissolveColor);
            m_Renderer.materials[i].SetFloat("_GlowThickness", dissolveThickness);
            m_Renderer.materials[i].SetTextureScale("_Noise", new Vector2(tilingX, tilingY));
        }
    }
}
