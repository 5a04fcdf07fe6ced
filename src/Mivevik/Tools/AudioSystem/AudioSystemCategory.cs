/*
 * Serializable name and identifier pair. Each entry links to its category by storing that
 * category's CategoryIdentifier.
 */
using UnityEngine;
using System;


namespace Mivevik.Tools.AudioSystem
{
    // Really basic definition for audio categories.
    [Serializable]
    public class AudioSystemCategory
    {
        [SerializeField]
        public string               CategoryName;

        [SerializeField]
        public int                  CategoryIdentifier;
    }
}
