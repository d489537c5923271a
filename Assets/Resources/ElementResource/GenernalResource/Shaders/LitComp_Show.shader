Shader "LitComp/Show" {}
