/*
 * Declares an empty component with no fields or behaviour of its own.
 */
using UnityEngine;

namespace Kongbokgi
{
    public class KongbokgiDropZone : MonoBehaviour
    {
    }
}
