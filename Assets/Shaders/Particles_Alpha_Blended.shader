Shader "Particles/Alpha Blended" {}
