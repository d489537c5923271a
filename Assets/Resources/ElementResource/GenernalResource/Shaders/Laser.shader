Shader "LitComp/Laser" {}
