using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace PelveTia.Monaegi
{
    /// <summary>
    /// 플레이어에게 입력 해야할 키를 따로 보여주지 않는 경우 쓰이는 클래스입니다.
    /// 몇개를 성공했는지를 이미지로 보여주는 용도로 만들었습니다.
    /// 예를들어, 현 단계까지 7개면 4개 이미지는 비활성, 7개는 활성된 슬롯을 띄우는 클래스입니다.
    /// </summary>
    public class MonaegiRoundIndicator : MonoBehaviour
    {
        [Tooltip("키 시퀀스 인덱스(0~10)에 매칭되는 Image. 비어 있으면 자식에서 자동 수집")]
        public Image[] slotImages;
        [Tooltip("0=라운드 도래 시 활성, 1=기본값(초기화 시 활성)")]
        public GameObject[] indicatorImages; // 0은 비활성 1은 활성.
        public Transform indicatorImagesContainer;

        const int ExpectedCount = 11;

        void Awake()
        {
            if (slotImages == null || slotImages.Length == 0)
            {
                CacheSlotImages();
            }
            SetAllInactive();
        }

        void CacheSlotImages()
        {
            if (indicatorImagesContainer == null) return;
            var images = indicatorImagesContainer.GetComponentsInChildren<Image>(true);
            if (images == null || images.Length < ExpectedCount) return;
            slotImages = images.Take(ExpectedCount).ToArray();
        }

        /// <summary>몇개를 성공했는지를 이 메서드가 실행되는 곳에서 count에 입력해주면 됩니다. </summary>
        public void SetCompletedCount(int completedCount)
        {
            if (slotImages == null && transform.childCount >= ExpectedCount)
            {
                CacheSlotImages();
            }
            if (slotImages == null) return;
            completedCount = Mathf.Clamp(completedCount, 0, slotImages.Length);
            int firstActiveIndex = slotImages.Length - completedCount; // 예를들어 배열의 크기가 11이면, completedCount가 2일 때 firstActiveIndex는 9가 되고, 이후 인덱스는 활성
            for (int i = 0; i < slotImages.Length; i++)
            {
                if (slotImages[i] != null)
                    slotImages[i].gameObject.SetActive(i >= firstActiveIndex);
            }
        }

        /// <summary>아무런 슬롯 이미지를 비활성하고, 데이터 읽기 이미지는 활성 처리합니다.</summary>
        public void SetAllInactive()
        {
            if (slotImages != null)
            {
                for (int i = 0; i < slotImages.Length; i++)
                {
                    if (slotImages[i] != null)
                        slotImages[i].gameObject.SetActive(false);
                }
            }
            if (indicatorImages != null && indicatorImages.Length >= 2)
            {
                if (indicatorImages[0] != null) indicatorImages[0].SetActive(false);
                if (indicatorImages[1] != null) indicatorImages[1].SetActive(true);
            }
        }

        /// <summary>슬롯 이미지를 모두 활성하고, 0번 인디케이터는 비활성, 1번 인디케이터는 활성처리합니다.</summary>
        public void SetAllActive()
        {
            if (slotImages != null)
            {
                for (int i = 0; i < slotImages.Length; i++)
                {
                    if (slotImages[i] != null)
                        slotImages[i].gameObject.SetActive(true);
                }
            }
            if (indicatorImages != null && indicatorImages.Length >= 2)
            {
                if (indicatorImages[0] != null) indicatorImages[0].SetActive(false);
                if (indicatorImages[1] != null) indicatorImages[1].SetActive(true);
            }
        }

        /// <summary>슬롯 이미지를 모두 활성하고, 인디케이터 이미지는 모두 비활성 시킵니다.</summary>
        public void SetAllActiveForBg()
        {
            if (slotImages != null)
            {
                for (int i = 0; i < slotImages.Length; i++)
                {
                    if (slotImages[i] != null)
                        slotImages[i].gameObject.SetActive(true);
                }
            }
            if (indicatorImages != null && indicatorImages.Length >= 2)
            {
                if (indicatorImages[0] != null) indicatorImages[0].SetActive(false);
                if (indicatorImages[1] != null) indicatorImages[1].SetActive(false);
            }
        }

        /// <summary>모든 인디케이터 이미지 비활성</summary>
        public void SetAllIndicatorImagesInactive()
        {
            if (indicatorImages == null) return;
            for (int i = 0; i < indicatorImages.Length; i++)
            {
                if (indicatorImages[i] != null)
                    indicatorImages[i].SetActive(false);
            }
        }

        /// <summary>isCurrent가 true이면 0번(라운드 도래) 이미지를, false이면 1번(기본) 이미지를 띄웁니다.</summary>
        public void SetRoundCurrent(bool isCurrent)
        {
            if (indicatorImages != null && indicatorImages.Length >= 2)
            {
                if (indicatorImages[0] != null) indicatorImages[0].SetActive(isCurrent);
                if (indicatorImages[1] != null) indicatorImages[1].SetActive(!isCurrent);
            }
        }
    }
}
