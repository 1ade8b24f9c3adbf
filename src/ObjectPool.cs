/*
 * Keeps reusable inactive instances of prefab under this object. Awake creates poolSize of them,
 * GetPooledObject activates a queued one or instantiates a new one when the queue is empty, and
 * ReturnObjectToPool deactivates an object and queues it again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjectPool : MonoBehaviour
{
    [Header("Object Pool Settings")]
    public GameObject prefab;
    public int poolSize = 10;

    private Queue<GameObject> poolQueue;

    private void Awake()
    {
        poolQueue = new Queue<GameObject>();

        for (int i = 0; i < poolSize; i++)
        {
            GameObject obj = Instantiate(prefab, transform);
            obj.SetActive(false);
            poolQueue.Enqueue(obj);
        }
    }

    public GameObject GetPooledObject()
    {
        if (poolQueue.Count == 0)
        {
            return Instantiate(prefab, transform);
        }
        else
        {
            GameObject obj = poolQueue.Dequeue();
            obj.SetActive(true);
            return obj;
        }
    }

    public void ReturnObjectToPool(GameObject obj)
    {
        obj.SetActive(false);
        poolQueue.Enqueue(obj);
    }
}
