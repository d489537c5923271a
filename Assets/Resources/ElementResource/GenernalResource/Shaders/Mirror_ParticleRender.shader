Shader "Mirror/ParticleRender" {}
