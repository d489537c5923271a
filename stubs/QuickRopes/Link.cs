// Stand-in for QuickRopes' Link: one piece of the rope, known by its Rigidbody.
using UnityEngine;

namespace PicoGames.QuickRopes
{
    public class Link
    {
        public Link(Rigidbody body)
        {
            Rigidbody = body;
        }

        public Rigidbody Rigidbody { get; }
    }
}
