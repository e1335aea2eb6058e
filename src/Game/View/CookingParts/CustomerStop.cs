/*
 * Tracks one waiting spot for a customer and records which Customer, if any, holds it. SetCustomer
 * takes the spot. ReturnCustomer frees it only when the same customer hands it back, so a late
 * return cannot free a spot that was already given to someone else. The stop, balloon and money
 * getters supply the positions and child objects used to place the customer and its UI. They fall
 * back to a zero vector or null when an object is missing.
 */
namespace Game.View.CookingParts
{
    using UnityEngine;

    public class CustomerStop : Game.Common.MyMonoBehaviour
    {
        /// <summary>
        /// Ordering value for this stop, set in the inspector and read back only through GetOrder.
        /// </summary>
        [SerializeField]
        private int m_order;

        [SerializeField]
        private GameObject m_stop;

        private Customer m_customer;

        public void SetCustomer(Customer value)
        {
            m_customer = value;
        }

        public void ReturnCustomer(Customer value)
        {
            if (m_customer == value)
            {
                m_customer = null;
            }
        }

        public bool IsFree()
        {
            return m_customer == null;
        }

        public int GetOrder()
        {
            return m_order;
        }

        /// <summary>
        /// When no stop object is assigned, this component's own GameObject is used and stored in
        /// the field, so later calls return it directly.
        /// </summary>
        public GameObject GetStop()
        {
            if (null == m_stop && null == m_stop)
            {
                m_stop = gameObject;
            }

            return m_stop;
        }

        public Vector3 GetStopPosition()
        {
            var obj = GetStop();

            if (null == obj)
            {
                return Vector3.zero;
            }

            return obj.transform.position;
        }

        public Transform GetStopParent()
        {
            var obj = GetStop();

            if (null == obj)
            {
                return null;
            }

            return obj.transform;
        }

        /// <summary>
        /// The balloon and money objects are looked up by child name under this transform each
        /// time; a missing child gives null, and GetMoneyPosition turns that into Vector3.zero.
        /// </summary>
        public GameObject GetBalloon()
        {
            var tf = transform.FindChild("balloon");

            if (null == tf)
            {
                return null;
            }

            return tf.gameObject;
        }

        public GameObject GetMoney()
        {
            var tf = transform.FindChild("money");

            if (null == tf)
            {
                return null;
            }

            return tf.gameObject;
        }

        public Vector3 GetMoneyPosition()
        {
            var obj = GetMoney();

            if (null == obj)
            {
                return Vector3.zero;
            }

            return obj.transform.position;
        }

        public Customer GetCustomer()
        {
            return m_customer;
        }
    }
}
