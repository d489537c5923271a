Shader "Wave/Diffraction" {}
