/*
 * Moves the main camera around the player, and also runs the background music and a lighting cycle
 * that follows the clock. Start caches the main camera in the static cameraInfo, loads a distance
 * preset and launches coroutines. Do_Opening glides the camera to a start point, and on arrival
 * Stop_Opening starts Check_Fight, which every half second sets fight mode, camera speed and the
 * music track from the game state. Outside the START state, LateUpdate reads drags into the shared
 * orbit angle in GameManager.gData; Do_MoveCamera then eases distance and height, and
 * Set_CameraAngle turns them into an offset and rotation. Music changes go through a pair of
 * shared fade flags, and once a minute Check_24Hours picks a sky preset and blends the directional
 * light toward it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using MEC;

public class FollowTarget : MonoBehaviour
{
    /// <summary>
    /// Each value is used as an index into audioClips, so the array must hold at least five clips
    /// in this order, BATTLE at 0 through INTRO at 4.
    /// </summary>
    public enum BGM_IDX
    {
        BATTLE = 0,
        DRUM,

        GAMEOVER,
        NORMAL,

        INTRO,
    }

    /// <summary>
    /// Holds the transform and camera of Camera.main as found at construction; a later change of
    /// main camera is not picked up.
    /// </summary>
    public class CameraInfo
    {
        private Transform _transform;
        private Camera _cam;

        public Camera mainCamera { get { return _cam; } }

        public Transform myTransform { get { return _transform; } }

        public Vector3 myPosition
        {
            get { return _transform.position; }
            set { _transform.position = value; }
        }

        public Quaternion myRotation
        {
            get { return _transform.rotation; }
            set { _transform.rotation = value; }
        }

        public CameraInfo()
        {
            _transform = Camera.main.transform;
            _cam = Camera.main;
        }
    }


    //------------------------------------------------------------------------------------------------------------------------------------

    public static CameraInfo cameraInfo;

    public AudioClip[] audioClips;

    /// <summary>
    /// Indexed by the blend index 0–4 from Set_24Hours, in parallel with color_Skyboxes and
    /// m_fIntensity, so it needs five entries.
    /// </summary>
    public Material[] mat_Skyboxes;

    private AudioSource m_AudioSource;

    /// <summary>
    /// The track the next fade-out switches to; Check_Fight compares against it so a state that
    /// lasts many polls starts only one fade.
    /// </summary>
    private BGM_IDX m_iBGMtoPlay;

    private Vector3 startPosition;
    /// <summary>
    /// Offset from the player's jaw transform to the camera, rebuilt by Set_CameraAngle.
    /// </summary>
    private Vector3 m_vCameraPosition;

    /// <summary>
    /// Last pointer position of a drag; Move_Screen replaces it after each move so only the change
    /// since the last frame turns the camera.
    /// </summary>
    private Vector2 m_vTouchPosition1;
    private Vector2 m_vTouchPosition2;

    private Light myLight;

    private Skybox mySkybox;  // 스카이박스

    private Color[] color_Skyboxes;  // 스카이 박스의 기본 라이팅 색상값
    private Color m_cAmount_Color;  // R, G, B의 컬러 합

    private Touch myTouch;

    private float m_fCameraDistance;  // 플레이어와 카메라의 거리
    private float m_fCameraHeight;  // 카메라 높이
    private float m_fCameraSpeed;  // 카메라 무빙 속도 팩터
    private float m_fCameraFactor;  // 플레이어와 카메라의 거리의 비율

    private float m_fTime_Blend;

    private float[] m_fIntensity;  // 라이트 밝기값
    private float m_fAmount_Intensity;  // 라이트 밝기 합
    private float m_fLightTimer;

    private float m_fEffDistance;
    private float m_fEffHeight;
    private float m_fMaxDistance;
    private float m_fMinDistance;
    private float m_fMaxHeight;
    private float m_fMinHeight;

    /// <summary>
    /// Frame time scaled by ten, used as the per-frame step for distance, height and the START
    /// dolly.
    /// </summary>
    private float myDeltaTime;

    private int m_i24Hours;
    /// <summary>
    /// Current or target sky preset; it starts at 0.
    /// </summary>
    private int m_iBlendIndex;

    private int myTouchCount;

    private bool isFightMode;
    private bool isFadingIn;
    private bool isFadingOut;
    private bool isBlending;
    /// <summary>
    /// Set when a press begins over a UI element, so drags that start on UI do not rotate the
    /// camera.
    /// </summary>
    private bool isUItouched;


    void Start()
    {
        // The five presets share their indexes with m_fIntensity and mat_Skyboxes.
        color_Skyboxes = new Color[5] {
            new Color(0.98f, 0.92f, 0.64f, 1),
            new Color(0.79f, 0.78f, 0.65f, 1),
            new Color(0.8f, 0.78f, 0.76f, 1),
            new Color(0.73f, 0.45f, 0.24f, 1),
            new Color(0.67f, 0.73f, 0.73f, 1)
        };

        isFadingIn = false;
        isFadingOut = false;

        m_AudioSource = gameObject.AddComponent<AudioSource>();
        m_AudioSource.loop = true;

        m_iBGMtoPlay = BGM_IDX.INTRO;

        // PlayerPrefs.GetInt returns 0 for a missing key, so music starts only when the setting
        // was stored as 1.
        if (PlayerPrefs.GetInt("isPlayBGM").Equals(1)) Play_BGM(m_iBGMtoPlay);

        // Must come before the coroutines below, which read cameraInfo on their first step.
        cameraInfo = new CameraInfo();

        m_fIntensity = new float[5] { 1.0f, 1.3f, 1.65f, 2.0f, 1.3f };

        startPosition = new Vector3(81.5f, 18, 81.5f);

        isFightMode = false;

        // Set_CamDistance has presets 0 to 2 only; a stored 3 is rewritten as 2 both here and in
        // the saved setting.
        int idx = PlayerPrefs.GetInt("CamDistance");

        if (idx.Equals(3))
        {
            PlayerPrefs.SetInt("CamDistance", 2);
            idx = 2;
        }
        
        Set_CamDistance(idx);

        // Relies on Set_CamDistance having just filled m_fMinHeight for the chosen preset.
        m_fCameraHeight = m_fMinHeight;

        m_fCameraSpeed = 0.5f;

        isUItouched = false;

        myTouchCount = 0;

        myLight = GameObject.Find("Directional Light").GetComponent<Light>();
        mySkybox = GetComponent<Skybox>();
        // Lighting is set at once, then rechecked every minute.
        Timing.RunCoroutine(Check_24Hours());

        Timing.RunCoroutine(Do_Opening());
    }


    void LateUpdate()
    {
        myDeltaTime = Time.deltaTime * 10;
        
        if (GameManager.m_iGameState.Equals(GameManager.GAME_STATE.START))
        {
            if (PlayerManager.pData.isStarting)
            {
                // Lerp from p toward p + forward with t moves the camera t units along its view.
                // At 60 frames a second t is about 0.0167 × 10 × 1.2 = 0.2, roughly 12 units a
                // second: forward while starting, backward otherwise.
                cameraInfo.myPosition = Vector3.Lerp(cameraInfo.myPosition, cameraInfo.myPosition + cameraInfo.myTransform.forward, myDeltaTime * 1.2f);
            }
            else
            {
                cameraInfo.myPosition = Vector3.Lerp(cameraInfo.myPosition, cameraInfo.myPosition - cameraInfo.myTransform.forward, myDeltaTime * 1.2f);
            }
        }
        else
        {
            if (PlayerManager.pData.isShockwave)
            {
                // Lerp toward a random point within 3 units, scaled by m_fCameraSpeed, gives a
                // jolt of up to 1.5 units at speed 0.5 or 0.3 in fight mode. Do_MoveCamera then
                // pulls the camera back.
                cameraInfo.myPosition = Vector3.Lerp(cameraInfo.myPosition, cameraInfo.myPosition + Random.insideUnitSphere * 3f, m_fCameraSpeed);
            }

            // Manual orbiting is off in follow mode. onTouchEvent runs first, so touches are
            // always handled, and the mouse branch runs only when no finger is down.
            if (!GameManager.gData.isFollowCam && !onTouchEvent())
            {
                if (Input.GetButtonDown("Fire1"))
                {
                    // Whether a press counts as UI is decided once, when it begins, and holds for
                    // the whole drag.
                    if (EventSystem.current.IsPointerOverGameObject())
                    {
                        isUItouched = true;
                    }
                    else
                    {
                        isUItouched = false;
                    }

                    m_vTouchPosition1 = Input.mousePosition;
                }
                else if (Input.GetButton("Fire1") && !isUItouched)
                {
                    Move_Screen(Input.mousePosition);
                }
            }

            Do_MoveCamera();
        }
    }


    /// <summary>
    /// Closes a Time.deltaTime fraction of the gap to startPosition each tick and stops within 2
    /// units above it. If the game leaves OPENING first, the loop ends without Stop_Opening, so
    /// Check_Fight does not start.
    /// </summary>
    IEnumerator<float> Do_Opening()
    {
        while (GameManager.m_iGameState.Equals(GameManager.GAME_STATE.OPENING))
        {
            if (cameraInfo.myPosition.y > startPosition.y + 2)
            {
                cameraInfo.myPosition = Vector3.Lerp(cameraInfo.myPosition, startPosition, Time.deltaTime);
            }
            else
            {
                Stop_Opening();
                break;
            }

            yield return Timing.WaitForSeconds(Time.deltaTime);
        }

        yield break;
    }


    /// <summary>
    /// Applies the same press-then-drag logic as the mouse branch to every touch. It returns
    /// whether any touch was present, which makes LateUpdate skip the mouse.
    /// </summary>
    bool onTouchEvent()
    {
        myTouchCount = Input.touchCount;

        for (int i = 0; i < myTouchCount; ++i)
        {
            myTouch = Input.GetTouch(i);

            if (myTouch.phase.Equals(TouchPhase.Began))
            {
                if (EventSystem.current.IsPointerOverGameObject(i))
                {
                    isUItouched = true;
                }
                else
                {
                    isUItouched = false;
                }

                m_vTouchPosition1 = myTouch.position;
            }
            else if (myTouch.phase.Equals(TouchPhase.Moved) && !isUItouched)
            {
                Move_Screen(myTouch.position);
            }
        }

        if (myTouchCount > 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }


    /// <summary>
    /// Only horizontal motion counts, at 0.1 degree per pixel: if x falls by 100 pixels, 10 degrees
    /// are added to the orbit angle. Screen y counts up from the bottom, so a last recorded point
    /// in the lowest 30% of the screen is ignored.
    /// </summary>
    void Move_Screen(Vector2 _pos)
    {
        if (m_vTouchPosition1.y > (Screen.height * 0.3f))
        {
            m_vTouchPosition2 = _pos;

            GameManager.gData.m_vCameraAngle.y += (m_vTouchPosition1.x - m_vTouchPosition2.x) * 0.1f;

            Set_CameraAngle();

            m_vTouchPosition1 = _pos;
        }
    }


    /// <summary>
    /// Moves distance and height one step per frame toward targets that depend on the mode, then
    /// moves the camera toward the player. Steps are myDeltaTime, doubled during effects, so values
    /// hover within one step of a target rather than settling on it.
    /// </summary>
    void Do_MoveCamera() // 플레이어를 향한 카메라의 무빙을 처리합니다.
    {
        // During an effect, a jump pulls the camera out to 1.5 times the maximum distance and up
        // to the effect height. Otherwise the camera closes in to the effect distance and rises
        // only while below the minimum height.
        if (PlayerManager.pData.isEffect)
        {
            if (PlayerManager.pData.isJumping)
            {
                if (m_fCameraDistance < m_fMaxDistance * 1.5f)
                {
                    m_fCameraDistance += myDeltaTime * 2;
                }

                if (m_fCameraHeight < m_fEffHeight)
                {
                    m_fCameraHeight += myDeltaTime * 2;
                }
            }
            else
            {
                if (m_fCameraDistance > m_fEffDistance)
                {
                    m_fCameraDistance -= myDeltaTime * 2;
                }

                if (m_fCameraHeight < m_fMinHeight)
                {
                    m_fCameraHeight += myDeltaTime * 2;
                }
            }
        }
        else if (isFightMode)
        {
            // Every preset has min below max, so inside that range both checks fire and cancel.
            // Height is only pushed back when it lies outside [min, max].
            if (m_fCameraHeight < m_fMaxHeight)
            {
                m_fCameraHeight += myDeltaTime;
            }
            if (m_fCameraHeight > m_fMinHeight)
            {
                m_fCameraHeight -= myDeltaTime;
            }

            // While fighting, distance targets the preset minimum; otherwise it targets the
            // maximum.
            if (PlayerManager.pData.isFight)
            {
                if (m_fCameraDistance > m_fMinDistance)
                {
                    m_fCameraDistance -= myDeltaTime;
                }
                else if (m_fCameraDistance < m_fMinDistance)
                {
                    m_fCameraDistance += myDeltaTime;
                }
            }
            else
            {
                if (m_fCameraDistance < m_fMaxDistance)
                {
                    m_fCameraDistance += myDeltaTime;
                }
                else if (m_fCameraDistance > m_fMaxDistance)
                {
                    m_fCameraDistance -= myDeltaTime;
                }
            }
        }
        else
        {
            // Height keeps a dead band of ±1 around the maximum height. Distance heads for the
            // midpoint of min and max, for example (30 + 15) × 0.5 = 22.5 on preset 1.
            if (m_fCameraHeight < (m_fMaxHeight - 1))
            {
                m_fCameraHeight += myDeltaTime;
            }
            else if (m_fCameraHeight > (m_fMaxHeight + 1))
            {
                m_fCameraHeight -= myDeltaTime;
            }

            if (m_fCameraDistance > (m_fMaxDistance + m_fMinDistance) * 0.5f)
            {
                m_fCameraDistance -= myDeltaTime;
            }
            if (m_fCameraDistance < (m_fMaxDistance + m_fMinDistance) * 0.5f)
            {
                m_fCameraDistance += myDeltaTime;
            }
        }

        Set_CameraAngle();

        // Lerp by m_fCameraSpeed closes half the gap each frame at 0.5 and a tenth at 0.1, so in
        // fight mode the camera trails further behind the player.
        cameraInfo.myPosition = Vector3.Lerp(cameraInfo.myPosition,
        new Vector3(PlayerManager.pData.myTransJaw.position.x + m_vCameraPosition.x,
        PlayerManager.pData.myTransJaw.position.y + m_vCameraPosition.y,
        PlayerManager.pData.myTransJaw.position.z + m_vCameraPosition.z),
        m_fCameraSpeed);
    }


    /// <summary>
    /// Saves the choice and loads limits for presets 0–2, with height factor 0.5, 0.6 or 0.7. Any
    /// other index still saves and changes the factor but keeps the previous limits.
    /// </summary>
    public void Set_CamDistance(int _idx)
    {
        PlayerPrefs.SetInt("CamDistance", _idx);

        m_fCameraFactor = 0.5f + (0.1f * _idx);  // 카메라 거리와 플레이어와의 거리비가 기본 0.5:1에서 0.1:1 만큼 차이가 나는 식으로 팩터를 계산합니다. 

        switch (_idx)
        {
            case 0:
                m_fMaxDistance = 20;
                m_fMinDistance = 10;
                m_fEffDistance = 6.6f;
                m_fMaxHeight = 26;
                m_fMinHeight = 20.5f;
                m_fEffHeight = 36.5f;
                break;

            case 1:
                m_fMaxDistance = 30;
                m_fMinDistance = 15;
                m_fEffDistance = 10;
                m_fMaxHeight = 35;
                m_fMinHeight = 27.5f;
                m_fEffHeight = 50;
                break;

            case 2:
                m_fMaxDistance = 40;
                m_fMinDistance = 20;
                m_fEffDistance = 15;
                m_fMaxHeight = 40;
                m_fMinHeight = 30;
                m_fEffHeight = 50;
                break;
        }
    }


    /// <summary>
    /// Reapplies the saved distance preset after switching, which also writes it back to
    /// PlayerPrefs.
    /// </summary>
    public void Switch_FollowCam(int _idx)
    {
        int idx = PlayerPrefs.GetInt("CamDistance");

        PlayerPrefs.SetInt("FollowCam", _idx);

        if (_idx.Equals(1))
        {
            GameManager.gData.isFollowCam = true;
        }
        else
        {
            GameManager.gData.isFollowCam = false;
        }

        Set_CamDistance(idx);
    }


    /// <summary>
    /// Wraps the orbit angle into 0–360, turns distance and angle into an offset around the player,
    /// and slerps the camera toward the matching pitch and yaw.
    /// </summary>
    void Set_CameraAngle()
    {        
        if (GameManager.gData.isFollowCam)
        {
            // With player yaw y the angle becomes 360 − y. The offset (d·sin, …, −d·cos) is then
            // −d times the player's forward direction, and the camera yaw 360 − angle equals y, so
            // the camera sits behind the player looking the same way.
            GameManager.gData.m_vCameraAngle.y = 360 - PlayerManager.pData.myTransform.eulerAngles.y;
        }
        else
        {
            // C# % keeps the sign of the dividend, hence fix-ups on both sides: −400 becomes −40
            // after adding 360, stays −40 after % 360, and ends as 320.
            if(GameManager.gData.m_vCameraAngle.y < 0)
            {
                GameManager.gData.m_vCameraAngle.y += 360;
            }

            GameManager.gData.m_vCameraAngle.y %= 360;

            if (GameManager.gData.m_vCameraAngle.y < 0) {
                GameManager.gData.m_vCameraAngle.y = 360 + GameManager.gData.m_vCameraAngle.y;
            }
        }

        // With angle 135, distance 18 and preset 1 (factor 0.6): x = 18 × sin 135° ≈ 12.73, y =
        // 10.8, z = −18 × cos 135° ≈ 12.73.
        m_vCameraPosition = new Vector3(m_fCameraDistance * Mathf.Sin(GameManager.gData.m_vCameraAngle.y * Mathf.Deg2Rad), m_fCameraDistance * m_fCameraFactor, -m_fCameraDistance * Mathf.Cos(GameManager.gData.m_vCameraAngle.y * Mathf.Deg2Rad));

        FollowTarget.cameraInfo.myRotation = Quaternion.Slerp(FollowTarget.cameraInfo.myRotation, Quaternion.Euler(m_fCameraHeight + GameManager.gData.m_vCameraAngle.x, 360 - GameManager.gData.m_vCameraAngle.y, 0), m_fCameraSpeed);
    }


    /// <summary>
    /// Fixes the starting orbit at 135 degrees and 18 units and applies the saved follow and
    /// distance settings. Only then does it start Check_Fight in the LateUpdate segment.
    /// </summary>
    void Stop_Opening()
    {
        GameManager.gData.m_vCameraAngle.y = 135;
        m_fCameraDistance = 18f;

        Switch_FollowCam(PlayerPrefs.GetInt("FollowCam"));

        Timing.RunCoroutine(Check_Fight(), Segment.LateUpdate);
    }


    /// <summary>
    /// With music on, game over, ready and entering or leaving a fight each record a new track and
    /// start a fade-out, which swaps clips once the music is quiet. With music off, only fight mode
    /// and camera speed change.
    /// </summary>
    IEnumerator<float> Check_Fight()
    {
        while (Application.isPlaying)
        {
            if (PlayerPrefs.GetInt("isPlayBGM").Equals(1))
            {
                if (GameManager.m_iGameState.Equals(GameManager.GAME_STATE.GAMEOVER))
                {
                    if (!m_iBGMtoPlay.Equals(BGM_IDX.GAMEOVER))
                    {
                        isFightMode = false;
                        m_fCameraSpeed = 0.5f;

                        m_iBGMtoPlay = BGM_IDX.GAMEOVER;

                        isFadingOut = true;

                        Timing.RunCoroutine(Do_FadeOutBGM());
                    }
                }
                else if (GameManager.m_iGameState.Equals(GameManager.GAME_STATE.READY))
                {
                    if (!m_iBGMtoPlay.Equals(BGM_IDX.DRUM))
                    {
                        isFightMode = false;
                        m_fCameraSpeed = 0.5f;

                        m_iBGMtoPlay = BGM_IDX.DRUM;

                        isFadingOut = true;

                        Timing.RunCoroutine(Do_FadeOutBGM());
                    }
                }
                else if (GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY))
                {
                    if (!isFightMode && PlayerManager.pData.isFight && !m_iBGMtoPlay.Equals(BGM_IDX.BATTLE))
                    {
                        isFightMode = true;
                        m_fCameraSpeed = 0.1f;

                        m_iBGMtoPlay = BGM_IDX.BATTLE;

                        isFadingOut = true;

                        Timing.RunCoroutine(Do_FadeOutBGM());
                    }

                    if (!isFightMode && !PlayerManager.pData.isFight && !m_iBGMtoPlay.Equals(BGM_IDX.NORMAL))
                    {
                        isFightMode = false;
                        isFadingIn = true;
                        m_fCameraSpeed = 0.5f;

                        m_iBGMtoPlay = BGM_IDX.NORMAL;

                        isFadingOut = true;

                        Timing.RunCoroutine(Do_FadeOutBGM());
                    }
                }

                // Leaving a fight keeps m_iBGMtoPlay at BATTLE until the next poll, when the
                // NORMAL branch above sets the new track. Do_FadeOutBGM reads m_iBGMtoPlay only
                // when the volume bottoms out, so that later value is the one played.
                if (isFightMode && (!PlayerManager.pData.isFight || !GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY)))
                {
                    isFightMode = false;
                    m_fCameraSpeed = 0.5f;

                    isFadingOut = true;

                    Timing.RunCoroutine(Do_FadeOutBGM());
                }
            }
            else
            {
                if(GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY) && !isFightMode && PlayerManager.pData.isFight)
                {
                    isFightMode = true;
                    m_fCameraSpeed = 0.1f;
                }

                if (isFightMode)
                {
                    if (!PlayerManager.pData.isFight || !GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY))
                    {
                        isFightMode = false;
                        m_fCameraSpeed = 0.5f;
                    }
                }
            }

            yield return Timing.WaitForSeconds(0.5f);
        }

        yield break;
    }


    /// <summary>
    /// Raises the volume by 0.05 every 0.1 s until it reaches 1, about 18 steps from 0.1. Each fade
    /// clears the other's flag on every step, so an opposite fade still running stops at its next
    /// tick.
    /// </summary>
    IEnumerator<float> Do_FadeInBGM()
    {
        while (isFadingIn)
        {
            if (isFadingOut)
            {
                isFadingOut = false;
            }

            if (m_AudioSource.volume < 1)
            {
                m_AudioSource.volume += 0.05f;
            }
            else
            {
                isFadingIn = false;
            }

            yield return Timing.WaitForSeconds(0.1f);
        }

        yield break;
    }


    /// <summary>
    /// Lowers the volume by 0.05 every 0.1 s, about 1.8 s from full to 0.1. Then it loads the clip
    /// for m_iBGMtoPlay, plays it only if music is on, and hands over to Do_FadeInBGM.
    /// </summary>
    IEnumerator<float> Do_FadeOutBGM()
    {
        while (isFadingOut)
        {
            if (isFadingIn)
            {
                isFadingIn = false;
            }

            if (m_AudioSource.volume > 0.1f)
            {
                m_AudioSource.volume -= 0.05f;
            }
            else
            {
                isFadingOut = false;
                // Set before the fade-in starts, whose loop would otherwise end at once.
                isFadingIn = true;

                m_AudioSource.clip = audioClips[(int)m_iBGMtoPlay];
                if (PlayerPrefs.GetInt("isPlayBGM").Equals(1)) m_AudioSource.Play();

                Timing.RunCoroutine(Do_FadeInBGM());
            }

            yield return Timing.WaitForSeconds(0.1f);
        }

        yield break;
    }


    IEnumerator<float> Check_24Hours()
    {
        while (Application.isPlaying)
        {
            Set_24Hours();

            yield return Timing.WaitForSeconds(60f);
        }
    }


    /// <summary>
    /// Adds one percent of the colour and intensity gap per 0.1 s tick. After roughly 100 ticks,
    /// about 10 s, it swaps the skybox material and sets the light exactly to the preset, which
    /// also removes rounding drift.
    /// </summary>
    IEnumerator<float> Do_Blend()
    {
        while (isBlending)
        {
            m_fTime_Blend += 0.1f;

            myLight.color += m_cAmount_Color;
            myLight.intensity += m_fAmount_Intensity;

            if (m_fTime_Blend > 10)
            {
                isBlending = false;
                m_fTime_Blend = 0;

                mySkybox.material = mat_Skyboxes[m_iBlendIndex];

                myLight.color = color_Skyboxes[m_iBlendIndex];
                myLight.intensity = m_fIntensity[m_iBlendIndex];
            }

            yield return Timing.WaitForSeconds(0.1f);
        }

        yield break;
    }


    /// <summary>
    /// Picks a preset from the current minute of the hour modulo 24, giving 0–23: minute 45 gives
    /// 21, preset 3. Values 0–4, 22 and 23 fall to preset 4, and value 5 starts a blend on every
    /// check.
    /// </summary>
    void Set_24Hours()
    {
        m_i24Hours = System.DateTime.Now.Minute % 24;

        // Cleared first, so a check that keeps the same preset also stops any blend still running
        // at its next tick.
        isBlending = false;

        switch (m_i24Hours)
        {
            case 5:  // 새벽
                m_iBlendIndex = 0;
                isBlending = true;

                break;

            case 6:  // 아침
            case 7:
            case 8:
            case 9:
            case 10:
                if (!m_iBlendIndex.Equals(1))
                {
                    m_iBlendIndex = 1;
                    isBlending = true;
                }
                break;

            case 11:  // 낮
            case 12:
            case 13:
            case 14:
            case 15:
            case 16:
            case 17:
            case 18:
            case 19:
            case 20:
                if (!m_iBlendIndex.Equals(2))
                {
                    m_iBlendIndex = 2;
                    isBlending = true;
                }
                break;

            case 21:  // 저녁
                if (!m_iBlendIndex.Equals(3))
                {
                    m_iBlendIndex = 3;
                    isBlending = true;
                }
                break;

            default:  // 밤
                if (!m_iBlendIndex.Equals(4))
                {
                    m_iBlendIndex = 4;
                    isBlending = true;
                }
                break;
        }

        if (isBlending)
        {
            // 컬러 합 계산
            m_cAmount_Color = (color_Skyboxes[m_iBlendIndex] - myLight.color) * 0.01f;
            // Steps are 1/100 of the gap, matching the roughly 100 ticks of Do_Blend; intensity
            // 1.3 to 2.0 adds 0.007 per tick.
            m_fAmount_Intensity = (m_fIntensity[m_iBlendIndex] - myLight.intensity) * 0.01f;

            Timing.RunCoroutine(Do_Blend());
        }
    }


    /// <summary>
    /// Applies the music setting at once, without fading, and leaves m_iBGMtoPlay unchanged. A
    /// value of 1 plays the clip for the current state, with BATTLE only in fight mode during play,
    /// continue or countdown; any other value stops playback and clears the clip.
    /// </summary>
    public void Set_BGM(int _idx)
    {
        if (_idx.Equals(1))
        {
            if (GameManager.m_iGameState.Equals(GameManager.GAME_STATE.PLAY) || GameManager.m_iGameState.Equals(GameManager.GAME_STATE.CONTINUE) || GameManager.m_iGameState.Equals(GameManager.GAME_STATE.COUNTWAIT))
            {
                if (isFightMode)
                {
                    Play_BGM(BGM_IDX.BATTLE);
                }
                else
                {
                    Play_BGM(BGM_IDX.NORMAL);
                }
            }
            else if (GameManager.m_iGameState.Equals(GameManager.GAME_STATE.READY))
            {
                Play_BGM(BGM_IDX.DRUM);
            }
            else
            {
                Play_BGM(BGM_IDX.NORMAL);
            }
        }
        else
        {
            m_AudioSource.Stop();
            m_AudioSource.clip = null;
        }
    }

    /// <summary>
    /// Swaps clips directly, with no fade, at whatever volume the source has.
    /// </summary>
    void Play_BGM(BGM_IDX _idx)
    {
        if (m_AudioSource.isPlaying)
        {
            m_AudioSource.Stop();
        }

        m_AudioSource.clip = audioClips[(int)_idx];
        m_AudioSource.Play();
    }
}
