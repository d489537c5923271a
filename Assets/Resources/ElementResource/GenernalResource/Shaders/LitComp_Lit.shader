Shader "LitComp/Lit" {}
