/*
 * Cycles a material texture property through textures, sorted by name at start. It advances one
 * texture each time a countdown lasting 1/speed seconds runs out.
 */
using System.Linq;
using UnityEngine;

public class AnimatedTexture : MonoBehaviour
{
    public Texture[] textures;
    public Material targetMaterial;
    public string targetTexture;
    
    public float speed = 1;

    private float t;
    private int i;
    
    public void Start()
    {
        textures = textures.OrderBy(x => x.name).ToArray();
    }

    public void Update()
    {
        // t counts down from 1, so at speed 2 each texture shows for 0.5 s. Because t starts at 0,
        // the first swap happens on the first Update.
        t -= Time.deltaTime * speed;
        if(t < 0)
        {
            t = 1;
            i++;
            i %= textures.Length;
            targetMaterial.SetTexture(targetTexture, textures[i]);
        }
    }
}
