/*
 * A chest with a timed unlock. StartUnlocking stores an absolute UTC open time MinutesToOpen
 * minutes ahead. The time left is worked out from the clock on each read, so it keeps counting
 * while the game is closed. Once unlocking has begun and that time has passed, the chest is
 * available, and Update shows this by starting or stopping the circle particles. Clicking it
 * outside a running game opens a preview menu, and GetSaveData stores the grade, the open time and
 * the unlocking flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class Chest : MonoBehaviour, IPointerClickHandler
{
    [System.Serializable]
    public class ContentChances
    {
        public float Chance;
        public int WeaponGrade = 1;
    }

    public ParticleSystem CircleParticles;
    public Grade CurrentGrade = Grade.Level_1;
    public int ItemsCount = 1;
    public int Money = 100;
    public int Diamonds = 10;
    public bool IsOpen = false;
    public bool Unlocking = false;
    public int Gears = 0;
    public int MinutesToOpen = 0;

    public bool AvailableToOpen
    {
        get
        {
            // Requires Unlocking, so a chest whose open time was never set stays unavailable even
            // though that time lies in the past.
            return (OpenTimeLeftSeconds <= 0) && Unlocking;
        }
    }

    public int OpenTimeLeftSeconds
    {
        get
        {
            // The cast truncates toward zero, so with 0.9 s left this reads 0 and the chest
            // already counts as available.
            return (int)OpenTimeLeft.TotalSeconds;
        }
    }

    public TimeSpan OpenTimeLeft
    {
        get
        {
            return m_openTime - DateTime.UtcNow;
        }
    }

    [SerializeField]
    public List<ContentChances> Chances = new List<ContentChances>();
    [SerializeField]
    public List<string> Weapons = new List<string>();

    private Animator m_animator;
    private DateTime m_openTime;

    public enum Grade
    {
        Level_1 = 1,
        Level_2 = 2,
        Level_3 = 3,
        Level_4 = 4,
        StarterKitChest = 1001,
        Store_1 = 1002,
    }

    [System.Serializable]
    public class SaveData
    {
        public Grade Grade;
        public System.DateTime OpenTime;
        public bool Unlocking;
    }
    
    public void OnCreate(bool isOpen = false)
    {
        // An open chest gets the current time as its open time, so it is available at once.
        // Otherwise the timer stays unset until StartUnlocking.
        if (isOpen)
        {
            m_openTime = DateTime.UtcNow;
            Unlocking = true;
        }
    }

    public void StartUnlocking()
    {
        m_openTime = DateTime.UtcNow;
        m_openTime = m_openTime.AddMinutes(MinutesToOpen);
        Unlocking = true;
    }

    public void SkipMinutes(int minutes = 0)
    {
        // Zero makes the chest ready now. Any other value moves the open time earlier: with 30
        // minutes left, skipping 10 leaves 20.
        if (minutes == 0)
        {
            m_openTime = DateTime.UtcNow;
        }
        else
        {
            m_openTime = m_openTime.AddMinutes(-minutes);
        }
    }

    public void SetOpenTime(DateTime time)
    {
        m_openTime = time;
    }

    private void Awake()
    {
        m_animator = GetComponent<Animator>();
        
    }

    public void PlayOpenAnimation()
    {
        m_animator.SetBool("Open", true);
    }

    public void PlayDropAnimation()
    {
        m_animator.SetTrigger("Drop");
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!GameController.IsGameStarted)
        {
            ChestPreviewMenu menu = MenuController.Open<ChestPreviewMenu>();
            menu.PreviewChest(this);
        }
    }

    private void Update()
    {
        if (AvailableToOpen && !CircleParticles.isEmitting)
        {
            CircleParticles.Play();
        }
        else if (!AvailableToOpen && CircleParticles.isEmitting)
        {
            CircleParticles.Stop();
        }
    }

    public SaveData GetSaveData()
    {
        SaveData d = new SaveData()
        {
            Grade = CurrentGrade,
            OpenTime = m_openTime,
            Unlocking = Unlocking
        };

        return d;
    }
}
