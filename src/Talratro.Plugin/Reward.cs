/*
 * Serializable reward payload with public count, type and ext fields.
 */
using System;

namespace Talratro
{
    [Serializable]
    public class Reward
    {
        public int count;
        public string type;
        public string ext;
    }
}
