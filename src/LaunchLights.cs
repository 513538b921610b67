using System.Collections.Generic;
using UnityEngine;

public class LaunchLights : MonoBehaviour
{
    private CurvePath track;
    private ParticleSystem ps;
    // Use this for initialization
    private void Start()
    {
        track = GameObject.FindObjectOfType<CurvePath>();

        this.ps = this.GetComponent<ParticleSystem>();
        CreateLightPath();
    }

    private void CreateLightPath()
    {
        var nodes = new List<ArcLengthWaypoint>();
        nodes.AddRange(track.wpoints[0].reparametrizedPoints);
        nodes.AddRange(track.wpoints[1].reparametrizedPoints);

        ps.Emit(new ParticleSystem.EmitParams
        {
            velocity = Vector3.zero,
            startLifetime = float.MaxValue,
            startColor = Color.white,
            startSize = 0.2f
        }, nodes.Count * 2);

        var particles = new ParticleSystem.Particle[nodes.Count * 2];

        ps.GetParticles(particles);

        int i = 0;

        nodes.ForEach(delegate (ArcLengthWaypoint p)
        {
            var right = Vector3.Cross(p.forward, Vector3.up);
            particles[i].position = p.position + right * 0.75f + Vector3.up * 0.25f;
            particles[i + 1].position = p.position - right * 0.75f + Vector3.up * 0.25f;

            i += 2;
        });

        ps.SetParticles(particles, particles.Length);
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
