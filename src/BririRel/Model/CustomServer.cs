/*
 * Represents a user-saved server as a name and address pair, and orders such servers first by
 * name, then by address, so lists of them can be sorted.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace BririRel.Model
{
    public class CustomServer : IComparable
    {
        public string name;
        public string address;
        public string Name => name;
        public string Address => address;
        public CustomServer()
        {
            // parameterless constructor for Newtonsoft.Json
        }
        public CustomServer(string name, string address)
        {
            this.name = name;
            this.address = address;
        }
        /// <summary>
        /// Accepts any object: null sorts first, the same instance compares equal, and anything
        /// that is not a CustomServer throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            if (ReferenceEquals(this, obj))
            {
                return 0;
            }

            return !(obj is CustomServer target)
                ? throw new ArgumentException("Object is not a CustomServer.", nameof(obj))
                : CompareTo(target);
        }

        public int CompareTo([AllowNull] CustomServer other)
        {
            if (other == null)
            {
                return 1;
            }

            // Address only breaks ties on name, using culture-sensitive string comparison; e.g.
            // two entries both named A with addresses 1 and 2 are ordered by address.
            int value = name.CompareTo(other.name);
            if (value == 0)
            {
                value = address.CompareTo(other.address);
            }

            return value;
        }

        public override string ToString()
        {
            return $"{name} ({address})";
        }
    }
}
